/*
 * Four exception responses; the implicit values run Throw 0 through Retry 3.
 */
namespace CaldeRia.Utility
{
    public enum ExceptionActions { Throw, CancelAll, Ignore, Retry }
}
