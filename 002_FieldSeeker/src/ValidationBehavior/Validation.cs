namespace FieldSeeker.ValidationBehavior
{
    /// <summary>
    /// One validation rule of a form property, with the message shown when it fails.
    /// </summary>
    public class Validation
    {
        public string PropertyName { get; set; }
        public string ErrorMessage { get; set; }
    }
}
