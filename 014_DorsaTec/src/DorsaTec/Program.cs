/*
 * Defines an entry point that does no work when run.
 */
namespace DorsaTec
{
    class Program
    {
        /// <summary>
        /// Main's body is empty, so the process exits at once with code 0.
        /// </summary>
        static void Main(string[] args)
        {
        }
    }
}
