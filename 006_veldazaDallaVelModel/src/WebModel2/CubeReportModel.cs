using System.Collections.Generic;

namespace veldaza.DallaVel.Model.WebModel2
{
    /// <summary>
    /// A report of a group assessment as the platform draws it: one value per label (a group's
    /// score, an item's accuracy in percent).
    /// </summary>
    public class CubeReportModel
    {
        public List<KeyValuePair<string, double>> Items { get; set; } = new List<KeyValuePair<string, double>>();
    }
}
