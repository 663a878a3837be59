// Stand-in for the Emgu CV wrapper of OpenCV: the enumerations and structures the parts pass.
namespace Emgu.CV.CvEnum
{
    public enum DepthType { Default = -1, Cv8U = 0, Cv8S = 1, Cv16U = 2, Cv16S = 3, Cv32S = 4, Cv32F = 5, Cv64F = 6 }

    public enum ColorConversion { Rgb2Gray = 7 }

    public enum Inter { Nearest = 0, Linear = 1, Cubic = 2 }

    public enum Warp { Default = 0 }

    public enum BorderType { Constant = 0 }

    public enum LineType { FourConnected = 4, EightConnected = 8 }

    public enum RetrType { External = 0 }

    public enum ChainApproxMethod { ChainApproxNone = 1 }

    public enum ThresholdType { Binary = 0 }
}

namespace Emgu.CV.Structure
{
    public struct MCvScalar
    {
        public double V0, V1, V2, V3;

        public MCvScalar(double v0, double v1 = 0, double v2 = 0, double v3 = 0)
        {
            V0 = v0; V1 = v1; V2 = v2; V3 = v3;
        }

        internal double this[int channel] => channel == 0 ? V0 : channel == 1 ? V1 : channel == 2 ? V2 : V3;
    }

    /// <summary>Single-channel colour type of <see cref="Image{TColor,TDepth}"/>.</summary>
    public struct Gray
    {
    }
}
