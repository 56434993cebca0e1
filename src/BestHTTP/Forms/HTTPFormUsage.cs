namespace BestHTTP.Forms
{
    /// <summary>
    /// Automatic is 0, so an unset value defers the encoding choice described below.
    /// </summary>
    public enum HTTPFormUsage
    {
        /// <summary>
        /// Automatic form encoding selection. Currently Unity form encoding will be used for UnityEngine.WWWForm objects, Multipart encoding for BestHTTP.Forms.HTTPMultiPartForm or BestHTTP.Forms.HTTPMultiPartForm.IField implementations and UrlEncoded for anything else.
        /// </summary>
        Automatic,

        UrlEncoded,
        Multipart,
        RawJSon,
        Unity
    }
}
