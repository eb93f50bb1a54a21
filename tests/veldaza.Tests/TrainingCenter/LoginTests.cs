using System.Drawing;
using System.Net;
using Newtonsoft.Json;
using ThoughtWorks.QRCode.Codec;
using veldaza.DallaVel.Core;
using veldaza.DallaVel.Core.ApiData;
using veldaza.DallaVel.TrainingCenter.ViewModel;
using Xunit;
using ZXing;

namespace veldaza.Tests.TrainingCenter
{
    /// <summary>
    /// The training centre's QR code login as MainViewModel runs it (GetQrcodeUrl, BuildTwoCode,
    /// QrCodeLogin). MainViewModel itself holds WPF types and can't be loaded under Mono, so the
    /// test takes its steps with the same classes and settings.
    /// </summary>
    [Collection("Platform")]
    public class LoginTests
    {
        [Fact]
        public void QRCodeShowsTheLoginTextAndItsConnectionSignsInOnceScanned()
        {
            var core = new LoginCore();
            string text = core.QRCodeToken();

            var encoder = new QRCodeEncoder
            {
                QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE,
                QRCodeScale = 4,
                QRCodeVersion = 0,
                QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M
            };
            using (Bitmap image = encoder.Encode(text))
                Assert.Equal(text, new BarcodeReader().Decode(image).Text);

            QrcodeToken token = JsonConvert.DeserializeObject<QrcodeToken>(text.Substring(text.IndexOf('{')));
            Assert.Null(core.QRCodeLogin(token.connectionid).Name);

            // The phone app, signed in as the student, confirms the scanned code.
            using (var phone = new WebClient())
            {
                phone.Headers[HttpRequestHeader.Authorization] = "bearer " + core.NormalLogin("student01", "Learn#2024").Token;
                phone.UploadString(Globals.NewUrl + "VirAccount/ScanQRCode?ConnectionId=" + token.connectionid, "");
            }
            Assert.Equal("张同学", core.QRCodeLogin(token.connectionid).Name);
        }
    }
}
