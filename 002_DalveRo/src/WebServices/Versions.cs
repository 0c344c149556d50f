using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace DalveRo.SPVersionsAPI
{
    /// <summary>
    /// Client of SharePoint's Versions web service (_vti_bin/versions.asmx), SOAP 1.1 document/literal.
    /// The caller sets Url and Credentials before each call.
    /// </summary>
    [WebServiceBinding(Name = "VersionsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Versions : SoapHttpClientProtocol
    {
        private const string NS = "http://schemas.microsoft.com/sharepoint/soap/";

        [SoapDocumentMethod(NS + "GetVersions", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetVersions(string fileName)
        {
            return (XmlNode)Invoke("GetVersions", new object[] { fileName })[0];
        }
    }
}
