/*
 * Holds a stop flag and offers a loop that polls it every half second until another thread sets
 * it.
 */
using System.Threading;

namespace IXVEVO.Vision.Dirctr.DNA
{
    public class Background
    {
        public Background()
        {
            Terminate = false;
        }

        public bool Terminate { get; set; }

        public void SpinInfinite()
        {
            while (!Terminate)
            {
                Thread.Sleep(500);
            }
        }
    }
}
