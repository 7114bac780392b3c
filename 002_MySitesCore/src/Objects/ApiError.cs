namespace MySites.Core.Objects
{
    /// <summary>
    /// An error the API reports, with a message meant for the user.
    /// </summary>
    public class ApiError
    {
        public string Message { get; set; }
    }
}
