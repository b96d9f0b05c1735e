/*
 * Messenger message that carries a BaseMapSelectorModel as its value to any registered recipients.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using FieldSeeker.Models;

namespace FieldSeeker.Models.WeakReferences
{
    public class WRBaseMapSelector : ValueChangedMessage<BaseMapSelectorModel>
    {
        public WRBaseMapSelector(BaseMapSelectorModel value) : base(value)
        { }
    }
}
