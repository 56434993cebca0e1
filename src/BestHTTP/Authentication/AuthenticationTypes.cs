/*
 * Names the HTTP authentication schemes a request can use; Unknown is the default value, zero.
 */
namespace BestHTTP.Authentication
{
    //https://en.wikipedia.org/wiki/Basic_access_authentication
    public enum AuthenticationTypes
    {
        Unknown,
        Basic,  //https://en.wikipedia.org/wiki/Basic_access_authentication
        Digest  //https://en.wikipedia.org/wiki/Digest_access_authentication
    }
}
