/*
 * Contract for taking a photo asynchronously, the task yielding a string.
 */
using System.Threading.Tasks;

namespace FieldSeeker.Interface
{
    public interface ICameraService
    {
        Task<string> CapturePhotoAsync();
    }
}
