/*
 * Contract taking a file name, MemoryStream and OpenOption; contentType is application/pdf when
 * omitted.
 */
using FieldSeeker.Enums;
using System.IO;
using System.Threading.Tasks;

namespace FieldSeeker.Interface
{
    public interface IFileservice
    {
        Task SaveAndView(string filename, MemoryStream stream, OpenOption context, string contentType = "application/pdf");

    }
}
