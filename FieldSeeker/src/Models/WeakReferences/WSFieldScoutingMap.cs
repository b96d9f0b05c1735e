/*
 * Messenger message that carries a FieldScoutingIdentity value to recipients of the field scouting
 * map.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using FieldSeeker.Helpers;

namespace FieldSeeker.Models.WeakReferences
{
    public class WSFieldScoutingMap : ValueChangedMessage<FieldScoutingIdentity>
    {
        public WSFieldScoutingMap(FieldScoutingIdentity value) : base(value)
        { }
    }
}
