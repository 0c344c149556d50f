using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace DalveRo.SPWebsAPI
{
    /// <summary>
    /// Client of SharePoint's Webs web service (_vti_bin/webs.asmx), SOAP 1.1 document/literal.
    /// The caller sets Url and Credentials before each call.
    /// </summary>
    [WebServiceBinding(Name = "WebsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Webs : SoapHttpClientProtocol
    {
        private const string NS = "http://schemas.microsoft.com/sharepoint/soap/";

        [SoapDocumentMethod(NS + "GetWebCollection", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetWebCollection()
        {
            return (XmlNode)Invoke("GetWebCollection", new object[0])[0];
        }
    }
}
