// Stand-in for the map SDK core (Esri.ArcGISRuntime.UI): the sketch editor collects the vertices the view's taps give and completes the geometry; nothing is drawn.
using System.Windows.Input;
using Esri.ArcGISRuntime.Geometry;

namespace Esri.ArcGISRuntime.UI
{
    public partial class SketchEditor
    {
        private readonly List<MapPoint> _points = new List<MapPoint>();
        private TaskCompletionSource<Geometry.Geometry> _tcs;

        public SketchEditor()
        {
            CompleteCommand = new SketchCommand(() => _tcs != null && _points.Count >= MinimumPoints, () => Stop(true));
            CancelCommand = new SketchCommand(() => _tcs != null, () => Stop(false));
            UndoCommand = new SketchCommand(() => _tcs != null && _points.Count > 0, () =>
            {
                _points.RemoveAt(_points.Count - 1);
                Update();
            });
        }

        public event EventHandler<GeometryChangedEventArgs> GeometryChanged;

        public SketchCreationMode CreationMode { get; private set; }
        public Geometry.Geometry Geometry { get; private set; }
        public ICommand CompleteCommand { get; }
        public ICommand CancelCommand { get; }
        public ICommand UndoCommand { get; }

        private int MinimumPoints => CreationMode == SketchCreationMode.Polygon ? 3 : CreationMode == SketchCreationMode.Polyline ? 2 : 1;

        public Task<Geometry.Geometry> StartAsync(SketchCreationMode creationMode, bool drawAndEdit)
        {
            _tcs?.TrySetCanceled();
            _points.Clear();
            CreationMode = creationMode;
            Geometry = null;
            _tcs = new TaskCompletionSource<Geometry.Geometry>();
            return _tcs.Task;
        }

        internal void AddVertex(MapPoint point)
        {
            if (_tcs == null || point == null)
            {
                return;
            }
            if (CreationMode == SketchCreationMode.Point)
            {
                _points.Clear();
            }
            _points.Add(point);
            Update();
        }

        private void Update()
        {
            var old = Geometry;
            var sr = _points.Count > 0 ? _points[0].SpatialReference : null;
            if (_points.Count == 0)
            {
                Geometry = null;
            }
            else if (CreationMode == SketchCreationMode.Point)
            {
                Geometry = _points[0];
            }
            else if (CreationMode == SketchCreationMode.Polygon)
            {
                var builder = new PolygonBuilder(sr);
                builder.AddPoints(_points);
                Geometry = builder.ToGeometry();
            }
            else
            {
                var builder = new PolylineBuilder(sr);
                builder.AddPoints(_points);
                Geometry = builder.ToGeometry();
            }
            GeometryChanged?.Invoke(this, new GeometryChangedEventArgs(old, Geometry));
        }

        private void Stop(bool complete)
        {
            var tcs = _tcs;
            _tcs = null;
            if (complete)
            {
                tcs?.TrySetResult(Geometry);
            }
            else
            {
                Geometry = null;
                tcs?.TrySetCanceled();
            }
        }

        private sealed class SketchCommand : ICommand
        {
            private readonly Func<bool> _canExecute;
            private readonly Action _execute;

            public SketchCommand(Func<bool> canExecute, Action execute)
            {
                _canExecute = canExecute;
                _execute = execute;
            }

            /// <summary>
            /// The event is never raised here, so bound buttons do not re-query CanExecute; ArcGIS
            /// Runtime's sketch commands notify when the sketch state changes.
            /// </summary>
            public event EventHandler CanExecuteChanged { add { } remove { } }

            public bool CanExecute(object parameter) => _canExecute();

            public void Execute(object parameter)
            {
                if (_canExecute())
                {
                    _execute();
                }
            }
        }
    }

    public partial class GeometryChangedEventArgs : EventArgs
    {
        public GeometryChangedEventArgs(Geometry.Geometry oldGeometry, Geometry.Geometry newGeometry)
        {
            OldGeometry = oldGeometry;
            NewGeometry = newGeometry;
        }

        public Geometry.Geometry OldGeometry { get; }
        public Geometry.Geometry NewGeometry { get; }
    }
}
