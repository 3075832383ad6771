/*
 * Carries the request id for the error page, which is shown only when it is non-empty.
 */
namespace SQLi.Models
{
    public class ErrorViewModel
    {
        public string? RequestId { get; set; }

        public bool ShowRequestId => !string.IsNullOrEmpty(RequestId);
    }
}
