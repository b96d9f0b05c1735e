/*
 * Messenger message that carries a string value when a layer has loaded.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace FieldSeeker.Models.WeakReferences
{
    public class WRLayerLoaded : ValueChangedMessage<string>
    {
        public WRLayerLoaded(string value) : base(value)
        { }
    }
}
