/*
 * Wraps five operations of the Lists service. Two queries hand back the response as a raw XmlNode
 * for the caller to read, and three checkout calls return the service's boolean result. Each call
 * goes through Invoke with the operation name and the arguments in parameter order. Element 0 of
 * the result array is the return value, since none of these methods has out parameters.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace DalveRo.SPListsAPI
{
    /// <summary>
    /// Client of SharePoint's Lists web service (_vti_bin/lists.asmx), SOAP 1.1 document/literal.
    /// The caller sets Url and Credentials before each call.
    /// </summary>
    [WebServiceBinding(Name = "ListsSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/")]
    public class Lists : SoapHttpClientProtocol
    {
        /// <summary>
        /// The same namespace string as the Versions and Webs clients, unlike the Dws service's
        /// own.
        /// </summary>
        private const string NS = "http://schemas.microsoft.com/sharepoint/soap/";

        [SoapDocumentMethod(NS + "GetListItems", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListItems(string listName, string viewName, XmlNode query, XmlNode viewFields, string rowLimit, XmlNode queryOptions, string webID)
        {
            // rowLimit is a string in the wire contract, so a numeric limit must be formatted by
            // the caller.
            return (XmlNode)Invoke("GetListItems", new object[] { listName, viewName, query, viewFields, rowLimit, queryOptions, webID })[0];
        }

        [SoapDocumentMethod(NS + "GetListCollection", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetListCollection()
        {
            // Invoke still needs an argument array when the operation has no parameters, so an
            // empty one is passed.
            return (XmlNode)Invoke("GetListCollection", new object[0])[0];
        }

        [SoapDocumentMethod(NS + "CheckOutFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CheckOutFile(string pageUrl, string checkoutToLocal, string lastmodified)
        {
            // checkoutToLocal and lastmodified are strings on the wire, so callers format the flag
            // and the date themselves.
            return (bool)Invoke("CheckOutFile", new object[] { pageUrl, checkoutToLocal, lastmodified })[0];
        }

        [SoapDocumentMethod(NS + "UndoCheckOut", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool UndoCheckOut(string pageUrl)
        {
            return (bool)Invoke("UndoCheckOut", new object[] { pageUrl })[0];
        }

        [SoapDocumentMethod(NS + "CheckInFile", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool CheckInFile(string pageUrl, string comment, string CheckinType)
        {
            return (bool)Invoke("CheckInFile", new object[] { pageUrl, comment, CheckinType })[0];
        }
    }
}
