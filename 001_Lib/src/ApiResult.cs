/*
 * Ftp.TarihOnayla deserializes a service's JSON reply into this type's properties.
 */
namespace Lib
{
    public class ApiResult
    {
        public bool Status { get; set; }
        public string Message { get; set; }
        public string Response { get; set; }
        public int SunucuVersiyon { get; set; }
    }
}
