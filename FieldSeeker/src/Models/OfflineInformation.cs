/*
 * Describes one offline zone for binding: its name, stored size, sync state and dates, and the
 * text and image of its set-as-default control. Each instance property is backed by a field and
 * set through SetProperty. SetProperty ignores equal values and otherwise raises PropertyChanged
 * under the calling property's name, so bindings refresh only on real changes. The static
 * OfflineMode flag is outside this scheme: it holds one value for the whole process and notifies
 * no one. An instance can also hold a list of further OfflineInformation items.
 */
namespace FieldSeeker.Models;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

public class OfflineInformation : INotifyPropertyChanged

{
    private string _zoneName;
    /// <summary>
    /// A new item starts with this text and the image below. The two are set separately, so
    /// changing one leaves the other as it was.
    /// </summary>
    private string _textValue = "Set as default";
    private string _memorySize;
    private List<OfflineInformation> _offlineInformationList;
    private bool _isSynced;
    /// <summary>
    /// Kept as text, separate from StoredModifiedDate, which holds a DateTime; neither updates the
    /// other.
    /// </summary>
    private string _lastSyncedDate;
    private bool _newUpdates;
    private DateTime _storedModifiedDate;
    private string _defaultImage = "selectdefault.png";
    private bool _isRefreshAvailable;

    public string ZoneName
    {
        get
        {
            return _zoneName;
        }
        set
        {
            SetProperty(ref _zoneName, value);
        }
    }
    /// <summary>
    /// A plain static auto-property, so setting it raises no PropertyChanged, unlike the instance
    /// properties.
    /// </summary>
    static public Boolean OfflineMode { get; set; }
    public string MemorySize
    {
        get
        {
            return _memorySize;
        }

        set
        {
            SetProperty(ref _memorySize, value);
        }

    }

    /// <summary>
    /// Only list references are compared, so adding to or removing from the same list raises
    /// nothing. A new list must be assigned for bindings to refresh.
    /// </summary>
    public List<OfflineInformation> OfflineInformationList
    {
        get
        {
            return _offlineInformationList;

        }
        set
        {
            SetProperty(ref _offlineInformationList, value);

        }
    }

    public bool IsSynced
    {
        get
        {
            return _isSynced;
        }
        set
        {
            SetProperty(ref _isSynced, value);
        }
    }

    public string LastSyncedDate
    {
        get
        {
            return _lastSyncedDate;
        }
        set
        {
            SetProperty(ref _lastSyncedDate, value);
        }
    }

    public string TextValue
    {
        get
        {
            return _textValue;
        }
        set
        {
            SetProperty(ref _textValue, value);
        }
    }

    public string DefaultImage
    {
        get
        {
            return _defaultImage;
        }

        set
        {
            SetProperty(ref _defaultImage, value);
        }
    }

    public bool NewUpdates
    {
        get
        {
            return _newUpdates;
        }
        set
        {
            SetProperty(ref _newUpdates, value);
        }
    }

    public DateTime StoredModifiedDate
    {
        get
        {
            return _storedModifiedDate;
        }
        set
        {
            SetProperty(ref _storedModifiedDate, value);
        }
    }

    public bool IsRefreshAvailable
    {
        get
        {
            return _isRefreshAvailable;
        }
        set
        {
            SetProperty(ref _isRefreshAvailable, value);
        }
    }


    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// Virtual so a subclass can react to each change. The name defaults to the caller's member
    /// name when omitted.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Example: setting IsSynced from false to true stores the value, raises PropertyChanged for
    /// IsSynced and returns true. Setting true again returns false and raises nothing.
    /// </summary>
    protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(storage, value))
            return false;

        storage = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
