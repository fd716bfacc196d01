// Web-reference proxy (wsdl.exe style) for the update web service: two SOAP operations over BasicHttpBinding.
#pragma warning disable 1591

namespace LordeNix.UpdateService
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "BasicHttpBinding_IUpdateService", Namespace = "http://tempuri.org/")]
    public partial class UpdateService : System.Web.Services.Protocols.SoapHttpClientProtocol
    {
        private System.Threading.SendOrPostCallback GetUpdateInfoRTMOperationCompleted;

        private System.Threading.SendOrPostCallback GetUpdateStreamOperationCompleted;

        public UpdateService()
        {
            this.Url = "http://update.example:80/SPS.Update.Services/UpdateService/";
        }

        public event GetUpdateInfoRTMCompletedEventHandler GetUpdateInfoRTMCompleted;

        public event GetUpdateStreamCompletedEventHandler GetUpdateStreamCompleted;

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IUpdateService/GetUpdateInfoRTM", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public UpdateInfo GetUpdateInfoRTM([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string productID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] Version version)
        {
            object[] results = this.Invoke("GetUpdateInfoRTM", new object[] { productID, version });
            return ((UpdateInfo)(results[0]));
        }

        public void GetUpdateInfoRTMAsync(string productID, Version version)
        {
            this.GetUpdateInfoRTMAsync(productID, version, null);
        }

        public void GetUpdateInfoRTMAsync(string productID, Version version, object userState)
        {
            if ((this.GetUpdateInfoRTMOperationCompleted == null))
            {
                this.GetUpdateInfoRTMOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUpdateInfoRTMOperationCompleted);
            }
            this.InvokeAsync("GetUpdateInfoRTM", new object[] { productID, version }, this.GetUpdateInfoRTMOperationCompleted, userState);
        }

        private void OnGetUpdateInfoRTMOperationCompleted(object arg)
        {
            if ((this.GetUpdateInfoRTMCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUpdateInfoRTMCompleted(this, new GetUpdateInfoRTMCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IUpdateService/GetUpdateStream", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute(DataType = "base64Binary", IsNullable = true)]
        public byte[] GetUpdateStream([System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] string productID, [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)] UpdateInfo updateInfo, long offset, [System.Xml.Serialization.XmlIgnoreAttribute()] bool offsetSpecified)
        {
            object[] results = this.Invoke("GetUpdateStream", new object[] { productID, updateInfo, offset, offsetSpecified });
            return ((byte[])(results[0]));
        }

        public void GetUpdateStreamAsync(string productID, UpdateInfo updateInfo, long offset, bool offsetSpecified)
        {
            this.GetUpdateStreamAsync(productID, updateInfo, offset, offsetSpecified, null);
        }

        public void GetUpdateStreamAsync(string productID, UpdateInfo updateInfo, long offset, bool offsetSpecified, object userState)
        {
            if ((this.GetUpdateStreamOperationCompleted == null))
            {
                this.GetUpdateStreamOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetUpdateStreamOperationCompleted);
            }
            this.InvokeAsync("GetUpdateStream", new object[] { productID, updateInfo, offset, offsetSpecified }, this.GetUpdateStreamOperationCompleted, userState);
        }

        private void OnGetUpdateStreamOperationCompleted(object arg)
        {
            if ((this.GetUpdateStreamCompleted != null))
            {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetUpdateStreamCompleted(this, new GetUpdateStreamCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.datacontract.org/2004/07/System")]
    public partial class Version
    {
        private int _BuildField;

        private int _MajorField;

        private int _MinorField;

        private int _RevisionField;

        public int _Build
        {
            get { return this._BuildField; }
            set { this._BuildField = value; }
        }

        public int _Major
        {
            get { return this._MajorField; }
            set { this._MajorField = value; }
        }

        public int _Minor
        {
            get { return this._MinorField; }
            set { this._MinorField = value; }
        }

        public int _Revision
        {
            get { return this._RevisionField; }
            set { this._RevisionField = value; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.3752.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://schemas.datacontract.org/2004/07/SPS.Update.Services")]
    public partial class UpdateInfo
    {
        private string fileNameField;

        private Version versionField;

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public string FileName
        {
            get { return this.fileNameField; }
            set { this.fileNameField = value; }
        }

        [System.Xml.Serialization.XmlElementAttribute(IsNullable = true)]
        public Version Version
        {
            get { return this.versionField; }
            set { this.versionField = value; }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void GetUpdateInfoRTMCompletedEventHandler(object sender, GetUpdateInfoRTMCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUpdateInfoRTMCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetUpdateInfoRTMCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public UpdateInfo Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((UpdateInfo)(this.results[0]));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    public delegate void GetUpdateStreamCompletedEventHandler(object sender, GetUpdateStreamCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetUpdateStreamCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs
    {
        private object[] results;

        internal GetUpdateStreamCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public byte[] Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return ((byte[])(this.results[0]));
            }
        }
    }
}
