/*
 * Holds a single compile-time string, the application name.
 */
namespace EvvaRex
{
    internal class Constants
    {
        public const string AppName = "Security";
    }
}
