// Stand-in for the map SDK core (tasks): a job runs its work once, reporting progress and status.
namespace Esri.ArcGISRuntime.Tasks
{
    public enum JobStatus
    {
        NotStarted,
        Started,
        Paused,
        Succeeded,
        Failed,
        Canceling
    }

    public abstract partial class Job
    {
        public int Progress { get; protected set; }
        public JobStatus Status { get; protected set; } = JobStatus.NotStarted;
        public Exception Error { get; protected set; }
        public event EventHandler ProgressChanged;
        public event EventHandler<JobStatus> StatusChanged;

        protected void Report(int progress, JobStatus status)
        {
            Progress = progress;
            ProgressChanged?.Invoke(this, EventArgs.Empty);
            if (Status != status)
            {
                Status = status;
                StatusChanged?.Invoke(this, status);
            }
        }

        public abstract void Start();

        /// <summary>
        /// Nothing is cancelled and the result is always false in this stub; the SDK asks the
        /// running job to cancel.
        /// </summary>
        public Task<bool> CancelAsync() => Task.FromResult(false);
    }

    public partial class Job<T> : Job
    {
        private readonly Func<Job<T>, T> _work;
        private Task<T> _task;

        internal Job(Func<Job<T>, T> work)
        {
            _work = work;
        }

        internal void SetProgress(int progress) => Report(progress, JobStatus.Started);

        public override void Start()
        {
            lock (_work)
            {
                _task ??= Task.Run(() =>
                {
                    Report(0, JobStatus.Started);
                    try
                    {
                        T result = _work(this);
                        Report(100, JobStatus.Succeeded);
                        return result;
                    }
                    catch (Exception ex)
                    {
                        Error = ex;
                        Report(Progress, JobStatus.Failed);
                        throw;
                    }
                });
            }
        }

        public Task<T> GetResultAsync()
        {
            Start();
            return _task;
        }
    }
}
