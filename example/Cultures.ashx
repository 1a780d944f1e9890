<%@ WebHandler Language="C#" Class="Cultures" %>
using System;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.Script.Serialization;

// The combo's data handler: one page of the runtime's cultures whose English name holds q, from
// start, at most size rows, as a JSON array.
public class Cultures : IHttpHandler
{
    public bool IsReusable { get { return true; } }

    public void ProcessRequest(HttpContext context)
    {
        string q = context.Request["q"] ?? "";
        int start = int.Parse(context.Request["start"] ?? "0");
        int size = int.Parse(context.Request["size"] ?? "30");
        var rows = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Where(c => c.EnglishName.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0)
            .OrderBy(c => c.EnglishName)
            .Skip(start).Take(size)
            .Select(c => new { c.Name, c.EnglishName, c.NativeName });
        context.Response.ContentType = "application/json";
        context.Response.Write(new JavaScriptSerializer().Serialize(rows));
    }
}
