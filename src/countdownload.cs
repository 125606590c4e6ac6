/*
 * Holds a single settable integer count, with no behavior.
 */
namespace soundapp
{
    public class countdownload
    {
        public int thiscount { get; set ; }
    }
}
