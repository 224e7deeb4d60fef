// Stand-in for the console's Thread.SetProcessorAffinity, which pins a thread to one hardware thread.
// Off the console the operating system schedules threads, so this leaves the thread as it is.
using System.Threading;

namespace DragonChess
{
    static class ProcessorAffinity
    {
        public static void SetProcessorAffinity(this Thread thread, int hardwareThread) { }
    }
}
