/*
 * Declares an empty internal model class with no fields or methods.
 */
namespace FieldSeekerMAUI.Models
{
    internal class UserInfo
    {
    }
}
