/*
 * Each method sends one SOAP request through SoapHttpClientProtocol.Invoke, naming the operation
 * and passing its arguments, and casts element 0 of the returned array to the declared string
 * result. The SoapDocumentMethod attributes wrap the arguments in an element named after the
 * operation under NS and set the SOAPAction header to NS plus that name.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace DalveRo.SPDwsAPI
{
    /// <summary>
    /// Client of SharePoint's Dws web service (_vti_bin/dws.asmx), SOAP 1.1 document/literal.
    /// The caller sets Url and Credentials before each call.
    /// </summary>
    [WebServiceBinding(Name = "DwsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/dws/")]
    public class Dws : SoapHttpClientProtocol
    {
        /// <summary>
        /// NS ends in '/', so NS + "CreateFolder" is the full action URI the server expects.
        /// </summary>
        private const string NS = "http://schemas.microsoft.com/sharepoint/soap/dws/";

        [SoapDocumentMethod(NS + "GetDwsData", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetDwsData(string document, string lastUpdate)
        {
            // The argument array must follow the parameter order, because Invoke matches the
            // values to the wrapped request elements by position.
            return (string)Invoke("GetDwsData", new object[] { document, lastUpdate })[0];
        }

        [SoapDocumentMethod(NS + "CreateFolder", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string CreateFolder(string url)
        {
            return (string)Invoke("CreateFolder", new object[] { url })[0];
        }

        [SoapDocumentMethod(NS + "DeleteFolder", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string DeleteFolder(string url)
        {
            return (string)Invoke("DeleteFolder", new object[] { url })[0];
        }
    }
}
