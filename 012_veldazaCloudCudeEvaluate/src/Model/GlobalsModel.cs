/*
 * The static constructor fills a shared list, once, with the 26 letters A to Z (byte codes 65 to
 * 90 decoded as ASCII), which the question models use to letter options by index.
 */
using System.Collections.Generic;
using System.Text;

namespace veldaza.CloudCude.Evaluate.Model
{
    public class GlobalsModel
    {
        public static readonly IList<string> QuestionOptionHead = new List<string>();
        
        static GlobalsModel()
        {
            ASCIIEncoding asciiEncoding = new ASCIIEncoding();

            for (int i = 65; i < 91; i++)
            {
                byte[] byteArray = new byte[] { 
        (byte)i};
                QuestionOptionHead.Add(asciiEncoding.GetString(byteArray));
            }
        }
    }
}
