/*
 * Declares shared callback delegate types and integer codes that distinguish how a popup was
 * closed.
 */
using Xamarin.Forms;

namespace priroVan
{
    public delegate void FunctionOneBoolParameter(bool val);
    public delegate bool FunctionOneStringParameter(string s);
    public delegate void FunctionWithNoParameters();

    public static class PopupClose
    {
        public const int Undefined = -1;
        public const int Cancel = 0;
        public const int OK = 1;
    }
}
