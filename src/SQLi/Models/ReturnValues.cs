/*
 * Holds one Users row with every column as a string, plus the list wrapper that Index hands to its
 * view.
 */
namespace SQLi.Models
{
    public class ReturnValues
    {
        public string? Id { set; get; }
        public string? Name { set; get; }
        public string? Family { set; get; }
        public string? Username { set; get; }
        public string? Password { set; get; }
    }

    public class ResultReturnValues
    {
        public List<ReturnValues> resultReturnValues { get; set; }
    }
}
