using Microsoft.AspNetCore.Mvc;
using SQLi.Models;

namespace SQLi.Controllers
{
    public class HomeController : Controller
    {
        public IActionResult Index(string searchvalue)
        {
            List<ReturnValues> results = new List<ReturnValues>();

            // The model is never null here, so the table header always renders; an empty list
            // gives a table with no rows.
            return View(new ResultReturnValues() { resultReturnValues = results });
        }
    }
}
