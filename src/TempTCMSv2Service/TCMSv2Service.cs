namespace TempTCMSv2Service {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TCMSv2ServiceSoap", Namespace="http://tempuri.org/")]
    public class TCMSv2Service : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback IsAliveOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetActivationKeyOperationCompleted;
        
        private System.Threading.SendOrPostCallback SendActivationKeyOperationCompleted;
        
        /// <remarks/>
        public TCMSv2Service() {
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["TempTCMSv2Service.TCMSv2Service"];
            if ((urlSetting != null)) {
                this.Url = urlSetting;
            }
            else {
                this.Url = "http://activation.example/licensing/Service.asmx";
            }
        }
        
        /// <remarks/>
        public event IsAliveCompletedEventHandler IsAliveCompleted;
        
        /// <remarks/>
        public event GetActivationKeyCompletedEventHandler GetActivationKeyCompleted;
        
        /// <remarks/>
        public event SendActivationKeyCompletedEventHandler SendActivationKeyCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/IsAlive", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string IsAlive() {
            object[] results = this.Invoke("IsAlive", new object[0]);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginIsAlive(System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("IsAlive", new object[0], callback, asyncState);
        }
        
        /// <remarks/>
        public string EndIsAlive(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void IsAliveAsync() {
            this.IsAliveAsync(null);
        }
        
        /// <remarks/>
        public void IsAliveAsync(object userState) {
            if ((this.IsAliveOperationCompleted == null)) {
                this.IsAliveOperationCompleted = new System.Threading.SendOrPostCallback(this.OnIsAliveOperationCompleted);
            }
            this.InvokeAsync("IsAlive", new object[0], this.IsAliveOperationCompleted, userState);
        }
        
        private void OnIsAliveOperationCompleted(object arg) {
            if ((this.IsAliveCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.IsAliveCompleted(this, new IsAliveCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetActivationKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetActivationKey(string product, string pid, string sn, string user, string company, string email) {
            object[] results = this.Invoke("GetActivationKey", new object[] {
                        product,
                        pid,
                        sn,
                        user,
                        company,
                        email});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetActivationKey(string product, string pid, string sn, string user, string company, string email, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetActivationKey", new object[] {
                        product,
                        pid,
                        sn,
                        user,
                        company,
                        email}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetActivationKey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetActivationKeyAsync(string product, string pid, string sn, string user, string company, string email) {
            this.GetActivationKeyAsync(product, pid, sn, user, company, email, null);
        }
        
        /// <remarks/>
        public void GetActivationKeyAsync(string product, string pid, string sn, string user, string company, string email, object userState) {
            if ((this.GetActivationKeyOperationCompleted == null)) {
                this.GetActivationKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetActivationKeyOperationCompleted);
            }
            this.InvokeAsync("GetActivationKey", new object[] {
                        product,
                        pid,
                        sn,
                        user,
                        company,
                        email}, this.GetActivationKeyOperationCompleted, userState);
        }
        
        private void OnGetActivationKeyOperationCompleted(object arg) {
            if ((this.GetActivationKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetActivationKeyCompleted(this, new GetActivationKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SendActivationKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SendActivationKey(string product, string pid, string sn, string user, string company, string email) {
            object[] results = this.Invoke("SendActivationKey", new object[] {
                        product,
                        pid,
                        sn,
                        user,
                        company,
                        email});
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginSendActivationKey(string product, string pid, string sn, string user, string company, string email, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("SendActivationKey", new object[] {
                        product,
                        pid,
                        sn,
                        user,
                        company,
                        email}, callback, asyncState);
        }
        
        /// <remarks/>
        public bool EndSendActivationKey(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((bool)(results[0]));
        }
        
        /// <remarks/>
        public void SendActivationKeyAsync(string product, string pid, string sn, string user, string company, string email) {
            this.SendActivationKeyAsync(product, pid, sn, user, company, email, null);
        }
        
        /// <remarks/>
        public void SendActivationKeyAsync(string product, string pid, string sn, string user, string company, string email, object userState) {
            if ((this.SendActivationKeyOperationCompleted == null)) {
                this.SendActivationKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSendActivationKeyOperationCompleted);
            }
            this.InvokeAsync("SendActivationKey", new object[] {
                        product,
                        pid,
                        sn,
                        user,
                        company,
                        email}, this.SendActivationKeyOperationCompleted, userState);
        }
        
        private void OnSendActivationKeyOperationCompleted(object arg) {
            if ((this.SendActivationKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SendActivationKeyCompleted(this, new SendActivationKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void IsAliveCompletedEventHandler(object sender, IsAliveCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class IsAliveCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal IsAliveCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void GetActivationKeyCompletedEventHandler(object sender, GetActivationKeyCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class GetActivationKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetActivationKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    public delegate void SendActivationKeyCompletedEventHandler(object sender, SendActivationKeyCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.42")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class SendActivationKeyCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SendActivationKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public bool Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
