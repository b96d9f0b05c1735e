/*
 * Pairs a layer name with a visibility flag that starts false.
 */
namespace FieldSeeker.Models
{
    public class LayerSelectorModel
    {
        public bool IsVisible { get; set; } = false;
        public string? Name { get; set; }
    }
}
