/*
 * Orders log severities from All up to None, stored in one byte.
 */
namespace BestHTTP.Logger
{
    public enum Loglevels : byte
    {
        All,
        Information,
        Warning,
        Error,
        Exception,
        None
    }
}
