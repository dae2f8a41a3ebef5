//------------------------------------------------------------------------------
// Client proxy of the error report web service, in the style of a generated web reference.
// The service takes a report in chunks: TransferStart, TransferChunk for each chunk, then
// TransferFinish. Its address is the setting PrireLor_TransferErrorReport_ErrorReportService.
//------------------------------------------------------------------------------

namespace PrireLor.TransferErrorReport {
    using System.Web.Services;
    using System.Web.Services.Protocols;
    
    
    [System.Web.Services.WebServiceBindingAttribute(Name="ErrorReportServiceSoap", Namespace="http://tempuri.org/")]
    public partial class ErrorReportService : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// The address is read once, when the proxy is made, so a changed setting reaches only
        /// proxies made afterwards.
        /// </summary>
        public ErrorReportService() {
            this.Url = global::PrireLor.Properties.Settings.Default.PrireLor_TransferErrorReport_ErrorReportService;
        }
        
        /// <summary>
        /// Wrapped and Literal send the arguments as child elements, in the request namespace, of
        /// an element named after the call.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/TransferStart", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool TransferStart(string fileName, int fileSize, int chunkSize) {
            // Invoke returns the values of the response in order; the one return value is
            // results[0].
            object[] results = this.Invoke("TransferStart", new object[] {
                        fileName,
                        fileSize,
                        chunkSize});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The data bytes travel as base64 text inside the SOAP body, so a chunk takes about a
        /// third more room on the wire.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/TransferChunk", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool TransferChunk(string fileName, [System.Xml.Serialization.XmlElementAttribute(DataType="base64Binary")] byte[] data, int chunkCount) {
            object[] results = this.Invoke("TransferChunk", new object[] {
                        fileName,
                        data,
                        chunkCount});
            return ((bool)(results[0]));
        }
        
        /// <summary>
        /// The service reports success as true and failure as false in its answer.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/TransferFinish", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool TransferFinish(string fileName, int chunkCount) {
            object[] results = this.Invoke("TransferFinish", new object[] {
                        fileName,
                        chunkCount});
            return ((bool)(results[0]));
        }
    }
}
