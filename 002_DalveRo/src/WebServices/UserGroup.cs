using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using System.Xml;

namespace DalveRo.SPUserGroupAPI
{
    /// <summary>
    /// Client of SharePoint's UserGroup web service (_vti_bin/usergroup.asmx), SOAP 1.1 document/literal.
    /// The caller sets Url and Credentials before each call.
    /// </summary>
    [WebServiceBinding(Name = "UserGroupSoap", Namespace = "http://schemas.microsoft.com/sharepoint/soap/directory/")]
    public class UserGroup : SoapHttpClientProtocol
    {
        private const string NS = "http://schemas.microsoft.com/sharepoint/soap/directory/";

        [SoapDocumentMethod(NS + "GetUserInfo", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public XmlNode GetUserInfo(string userLoginName)
        {
            return (XmlNode)Invoke("GetUserInfo", new object[] { userLoginName })[0];
        }
    }
}
