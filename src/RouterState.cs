/*
 * Lifecycle of the router as a whole, with the same three states as a listener.
 */
namespace Gurock.SmartInspect.Router
{
    public enum RouterState
    {
        Stopped,
        Started,
        Stopping
    }
}
