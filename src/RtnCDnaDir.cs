/*
 * Exposes a fixed base code of 3000 that log calls offset, giving 803000.
 */
namespace IXVEVO.Vision.Dirctr.DNA
{
    public static class RtnCDnaDir
    {
        public static int Code
        {
            get { return 3000; }
        }
    }
}
