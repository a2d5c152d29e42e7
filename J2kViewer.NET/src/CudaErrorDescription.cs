/*
 * Holds a CUDA error code together with its name and description text, carried by
 * DecoderException.
 */
using Zenrerio.SDK;

namespace J2kViewer.NET
{
    class CudaErrorDescription
    {
        public CudaError Error { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public CudaErrorDescription(CudaError error, string err_name, string err_description)
        {
            Error = error;
            Name = err_name;
            Description = err_description;
        }
    }
}
