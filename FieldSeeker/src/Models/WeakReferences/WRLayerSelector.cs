/*
 * Messenger message that carries a LayerSelectorModel value to any registered recipients.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace FieldSeeker.Models.WeakReferences
{
    public class WRLayerSelector : ValueChangedMessage<LayerSelectorModel>
    {
        public WRLayerSelector(LayerSelectorModel value) : base(value)
        { }
    }
}
