namespace MySites.Core.Objects
{
    /// <summary>
    /// Answer of the private-message API: the HTTP status as a number, the object read from a
    /// successful answer, and the error the server described otherwise (null when it gave none).
    /// </summary>
    public class ApiResponse<T>
    {
        public int HttpStatusCode { get; set; }

        public T ResponseObject { get; set; }

        public ApiError ErrorResponse { get; set; }
    }
}
