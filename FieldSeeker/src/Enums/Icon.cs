/*
 * Icon kinds numbered from 1: Info is 2, Error 3, Empty 4.
 */
namespace FieldSeeker.Enums
{
    public enum Icon { Success = 1, Info, Error, Empty }
}
