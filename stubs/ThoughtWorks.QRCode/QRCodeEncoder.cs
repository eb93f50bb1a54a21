// Stands in for ThoughtWorks.QRCode (not served here): QRCodeEncoder encodes text as a QR code
// image. The work is handed on to QRCoder.
using System.Drawing;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE { ALPHA_NUMERIC, NUMERIC, BYTE }

        public enum ERROR_CORRECTION { L, M, Q, H }

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;

        /// <summary>Pixels per module.</summary>
        public int QRCodeScale { get; set; } = 4;

        /// <summary>1 to 40; 0 takes the smallest version that holds the text.</summary>
        public int QRCodeVersion { get; set; } = 7;

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        public Bitmap Encode(string content)
        {
            return Encode(content, QRCodeEncodeMode == ENCODE_MODE.BYTE);
        }

        /// <summary>BYTE mode takes the text's bytes in encoding: UTF-8, or else ISO-8859-1.</summary>
        public Bitmap Encode(string content, System.Text.Encoding encoding)
        {
            return Encode(content, QRCodeEncodeMode == ENCODE_MODE.BYTE && encoding is System.Text.UTF8Encoding);
        }

        private Bitmap Encode(string content, bool bytes)
        {
            var level = (QRCodeGenerator.ECCLevel)System.Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            // bytes: the text's UTF-8 bytes; otherwise the mode is left to QRCoder's choice.
            using (var generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, level, bytes, false, QRCodeGenerator.EciMode.Default, QRCodeVersion == 0 ? -1 : QRCodeVersion))
            using (var code = new QRCoder.QRCode(data))
            {
                return code.GetGraphic(QRCodeScale);
            }
        }
    }
}
