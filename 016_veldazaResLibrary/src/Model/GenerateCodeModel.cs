/*
 * Carries a single string, VertifyCode, as a settable property.
 */
namespace veldaza.ResLibrary.Model
{
    public class GenerateCodeModel
    {
        public string VertifyCode { get; set; }

    }
}
