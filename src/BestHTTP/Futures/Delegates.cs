/*
 * Callback signatures a future uses: the whole future, its value, or its error.
 */
namespace BestHTTP.Futures
{
    public delegate void FutureCallback<T>(IFuture<T> future);
    public delegate void FutureValueCallback<T>(T value);
    public delegate void FutureErrorCallback(System.Exception error);
}
