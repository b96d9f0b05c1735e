/*
 * Groups one layer's legend entries so a grouped list can bind to them; the class is itself the
 * ObservableCollection of those entries. The constructor copies the entries into the base
 * collection, keeps the passed collection in LegendList and picks the group icon. IsExpanded,
 * NotExpanded and HasList are view flags, and each raises PropertyChanged through SetField only on
 * a real change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FieldSeeker.Models
{
    public class LegendGroup : ObservableCollection<LegendModel>, INotifyPropertyChanged
    {
        public Microsoft.Maui.Controls.ImageSource layerIcon;
        private bool _isExpanded;
        /// <summary>
        /// Starts true while _isExpanded starts false, so the two begin as opposites; setting one
        /// does not change the other.
        /// </summary>
        private bool _notExpanded = true;
        private bool hasList = true;
        /// <summary>
        /// The base constructor copies the entries, so items added to legendList later show up in
        /// LegendList but not in the group itself.
        /// </summary>
        public LegendGroup(string layerName, ObservableCollection<LegendModel> legendList) : base(legendList)
        {
            this.LayerName = layerName;
            this.LegendList = legendList;
            // Each pass overwrites LayerIcon, so the group keeps the last entry's icon, converted
            // from its Uri. With an empty list the icon stays null.
            foreach(LegendModel legendGroup in legendList)
            {
                this.LayerIcon = legendGroup.LayerIcon;
            }
        }
        public string LayerName { get; private set; }
        public Microsoft.Maui.Controls.ImageSource LayerIcon
        {
            get
            {
                return this.layerIcon;
            }
            set
            {
                SetField(ref layerIcon, value);
            }
        }
        public ObservableCollection<LegendModel> LegendList { get; private set; }

        public bool IsExpanded
        {
            get
            {
                return this._isExpanded;
            }
            set
            {
                this.SetField(ref _isExpanded, value);
            }
        }
        public bool NotExpanded
        {
            get
            {
                return this._notExpanded;
            }
            set
            {
                this.SetField(ref _notExpanded, value);
            }
        }
        public bool HasList
        {
            get
            {
                return this.hasList;
            }
            set
            {
                this.SetField(ref hasList, value);
            }
        }
        /// <summary>
        /// Declared here and listed with INotifyPropertyChanged, so subscribers through that
        /// interface receive the events that SetField raises.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// CallerMemberName supplies the property name; for example, a call from the IsExpanded
        /// setter raises "IsExpanded".
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = "")
        {
            // Uses T's default equality, so assigning the current value raises nothing and returns
            // false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

    }


}
