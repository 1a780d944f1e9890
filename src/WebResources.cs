using System.Web.UI;

[assembly: WebResource("CydeTix.resource.xpblueup.gif", "image/gif")]
[assembly: WebResource("CydeTix.resource.xpbluedn.gif", "image/gif")]
[assembly: WebResource("CydeTix.resource.load.gif", "image/gif")]
[assembly: WebResource("CydeTix.resource.Style.css", "text/css")]
[assembly: WebResource("CydeTix.resource.jquery-1.4.2.min.js", "application/javascript")]
[assembly: WebResource("CydeTix.resource.simulateddl.js", "application/javascript")]
