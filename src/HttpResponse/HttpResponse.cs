namespace PELRAFEN.HttpResponse
{
    /// <summary>
    /// The API's reply envelope; Data holds the payload and CountRecord a count the call computes.
    /// </summary>
    public class HttpResponse<T>
    {
        public bool Action { get; set; }
        public string Message { get; set; }
        public int StatusCode { get; set; }
        public T Data { get; set; }
        public string Token { get; set; }
        public int CountRecord { get; set; }
    }
}
