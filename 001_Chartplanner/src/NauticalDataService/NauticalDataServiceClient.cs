namespace Chartplanner.NauticalDataService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class NauticalDataServiceClient : System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>, Chartplanner.NauticalDataService.INauticalDataService {
        
        private System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate onBeginGetNauticalUpdateDataDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate onEndGetNauticalUpdateDataDelegate;
        
        private System.Threading.SendOrPostCallback onGetNauticalUpdateDataCompletedDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate onBeginGetNauticalUpdateDataV1Delegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate onEndGetNauticalUpdateDataV1Delegate;
        
        private System.Threading.SendOrPostCallback onGetNauticalUpdateDataV1CompletedDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate onBeginGetNauticalUpdateDataV2Delegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate onEndGetNauticalUpdateDataV2Delegate;
        
        private System.Threading.SendOrPostCallback onGetNauticalUpdateDataV2CompletedDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate onBeginGetRequestedUpdateDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate onEndGetRequestedUpdateDelegate;
        
        private System.Threading.SendOrPostCallback onGetRequestedUpdateCompletedDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate onBeginPingDelegate;
        
        private System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate onEndPingDelegate;
        
        private System.Threading.SendOrPostCallback onPingCompletedDelegate;
        
        public NauticalDataServiceClient() {
        }
        
        public NauticalDataServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public NauticalDataServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NauticalDataServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public NauticalDataServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public event System.EventHandler<GetNauticalUpdateDataCompletedEventArgs> GetNauticalUpdateDataCompleted;
        
        public event System.EventHandler<GetNauticalUpdateDataV1CompletedEventArgs> GetNauticalUpdateDataV1Completed;
        
        public event System.EventHandler<GetNauticalUpdateDataV2CompletedEventArgs> GetNauticalUpdateDataV2Completed;
        
        public event System.EventHandler<GetRequestedUpdateCompletedEventArgs> GetRequestedUpdateCompleted;
        
        public event System.EventHandler<PingCompletedEventArgs> PingCompleted;
        
        public Chartplanner.NauticalDataService.NauticalDataResponse GetNauticalUpdateData(Chartplanner.NauticalDataService.NauticalDataRequest request) {
            return base.Channel.GetNauticalUpdateData(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNauticalUpdateData(Chartplanner.NauticalDataService.NauticalDataRequest request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNauticalUpdateData(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Chartplanner.NauticalDataService.NauticalDataResponse EndGetNauticalUpdateData(System.IAsyncResult result) {
            return base.Channel.EndGetNauticalUpdateData(result);
        }
        
        private System.IAsyncResult OnBeginGetNauticalUpdateData(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Chartplanner.NauticalDataService.NauticalDataRequest request = ((Chartplanner.NauticalDataService.NauticalDataRequest)(inValues[0]));
            return this.BeginGetNauticalUpdateData(request, callback, asyncState);
        }
        
        private object[] OnEndGetNauticalUpdateData(System.IAsyncResult result) {
            Chartplanner.NauticalDataService.NauticalDataResponse retVal = this.EndGetNauticalUpdateData(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNauticalUpdateDataCompleted(object state) {
            if ((this.GetNauticalUpdateDataCompleted != null)) {
                System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetNauticalUpdateDataCompleted(this, new GetNauticalUpdateDataCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNauticalUpdateDataAsync(Chartplanner.NauticalDataService.NauticalDataRequest request) {
            this.GetNauticalUpdateDataAsync(request, null);
        }
        
        public void GetNauticalUpdateDataAsync(Chartplanner.NauticalDataService.NauticalDataRequest request, object userState) {
            if ((this.onBeginGetNauticalUpdateDataDelegate == null)) {
                this.onBeginGetNauticalUpdateDataDelegate = new System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate(this.OnBeginGetNauticalUpdateData);
            }
            if ((this.onEndGetNauticalUpdateDataDelegate == null)) {
                this.onEndGetNauticalUpdateDataDelegate = new System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate(this.OnEndGetNauticalUpdateData);
            }
            if ((this.onGetNauticalUpdateDataCompletedDelegate == null)) {
                this.onGetNauticalUpdateDataCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNauticalUpdateDataCompleted);
            }
            base.InvokeAsync(this.onBeginGetNauticalUpdateDataDelegate, new object[] {
                        request}, this.onEndGetNauticalUpdateDataDelegate, this.onGetNauticalUpdateDataCompletedDelegate, userState);
        }
        
        public Chartplanner.NauticalDataService.NauticalDataResponse GetNauticalUpdateDataV1(Chartplanner.NauticalDataService.NauticalDataRequestV1 request) {
            return base.Channel.GetNauticalUpdateDataV1(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNauticalUpdateDataV1(Chartplanner.NauticalDataService.NauticalDataRequestV1 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNauticalUpdateDataV1(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Chartplanner.NauticalDataService.NauticalDataResponse EndGetNauticalUpdateDataV1(System.IAsyncResult result) {
            return base.Channel.EndGetNauticalUpdateDataV1(result);
        }
        
        private System.IAsyncResult OnBeginGetNauticalUpdateDataV1(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Chartplanner.NauticalDataService.NauticalDataRequestV1 request = ((Chartplanner.NauticalDataService.NauticalDataRequestV1)(inValues[0]));
            return this.BeginGetNauticalUpdateDataV1(request, callback, asyncState);
        }
        
        private object[] OnEndGetNauticalUpdateDataV1(System.IAsyncResult result) {
            Chartplanner.NauticalDataService.NauticalDataResponse retVal = this.EndGetNauticalUpdateDataV1(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNauticalUpdateDataV1Completed(object state) {
            if ((this.GetNauticalUpdateDataV1Completed != null)) {
                System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetNauticalUpdateDataV1Completed(this, new GetNauticalUpdateDataV1CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNauticalUpdateDataV1Async(Chartplanner.NauticalDataService.NauticalDataRequestV1 request) {
            this.GetNauticalUpdateDataV1Async(request, null);
        }
        
        public void GetNauticalUpdateDataV1Async(Chartplanner.NauticalDataService.NauticalDataRequestV1 request, object userState) {
            if ((this.onBeginGetNauticalUpdateDataV1Delegate == null)) {
                this.onBeginGetNauticalUpdateDataV1Delegate = new System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate(this.OnBeginGetNauticalUpdateDataV1);
            }
            if ((this.onEndGetNauticalUpdateDataV1Delegate == null)) {
                this.onEndGetNauticalUpdateDataV1Delegate = new System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate(this.OnEndGetNauticalUpdateDataV1);
            }
            if ((this.onGetNauticalUpdateDataV1CompletedDelegate == null)) {
                this.onGetNauticalUpdateDataV1CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNauticalUpdateDataV1Completed);
            }
            base.InvokeAsync(this.onBeginGetNauticalUpdateDataV1Delegate, new object[] {
                        request}, this.onEndGetNauticalUpdateDataV1Delegate, this.onGetNauticalUpdateDataV1CompletedDelegate, userState);
        }
        
        public Chartplanner.NauticalDataService.NauticalDataResponse GetNauticalUpdateDataV2(Chartplanner.NauticalDataService.NauticalDataRequestV2 request) {
            return base.Channel.GetNauticalUpdateDataV2(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetNauticalUpdateDataV2(Chartplanner.NauticalDataService.NauticalDataRequestV2 request, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetNauticalUpdateDataV2(request, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public Chartplanner.NauticalDataService.NauticalDataResponse EndGetNauticalUpdateDataV2(System.IAsyncResult result) {
            return base.Channel.EndGetNauticalUpdateDataV2(result);
        }
        
        private System.IAsyncResult OnBeginGetNauticalUpdateDataV2(object[] inValues, System.AsyncCallback callback, object asyncState) {
            Chartplanner.NauticalDataService.NauticalDataRequestV2 request = ((Chartplanner.NauticalDataService.NauticalDataRequestV2)(inValues[0]));
            return this.BeginGetNauticalUpdateDataV2(request, callback, asyncState);
        }
        
        private object[] OnEndGetNauticalUpdateDataV2(System.IAsyncResult result) {
            Chartplanner.NauticalDataService.NauticalDataResponse retVal = this.EndGetNauticalUpdateDataV2(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetNauticalUpdateDataV2Completed(object state) {
            if ((this.GetNauticalUpdateDataV2Completed != null)) {
                System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetNauticalUpdateDataV2Completed(this, new GetNauticalUpdateDataV2CompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetNauticalUpdateDataV2Async(Chartplanner.NauticalDataService.NauticalDataRequestV2 request) {
            this.GetNauticalUpdateDataV2Async(request, null);
        }
        
        public void GetNauticalUpdateDataV2Async(Chartplanner.NauticalDataService.NauticalDataRequestV2 request, object userState) {
            if ((this.onBeginGetNauticalUpdateDataV2Delegate == null)) {
                this.onBeginGetNauticalUpdateDataV2Delegate = new System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate(this.OnBeginGetNauticalUpdateDataV2);
            }
            if ((this.onEndGetNauticalUpdateDataV2Delegate == null)) {
                this.onEndGetNauticalUpdateDataV2Delegate = new System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate(this.OnEndGetNauticalUpdateDataV2);
            }
            if ((this.onGetNauticalUpdateDataV2CompletedDelegate == null)) {
                this.onGetNauticalUpdateDataV2CompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetNauticalUpdateDataV2Completed);
            }
            base.InvokeAsync(this.onBeginGetNauticalUpdateDataV2Delegate, new object[] {
                        request}, this.onEndGetNauticalUpdateDataV2Delegate, this.onGetNauticalUpdateDataV2CompletedDelegate, userState);
        }
        
        public System.IO.Stream GetRequestedUpdate(string file) {
            return base.Channel.GetRequestedUpdate(file);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetRequestedUpdate(string file, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetRequestedUpdate(file, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IO.Stream EndGetRequestedUpdate(System.IAsyncResult result) {
            return base.Channel.EndGetRequestedUpdate(result);
        }
        
        private System.IAsyncResult OnBeginGetRequestedUpdate(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string file = ((string)(inValues[0]));
            return this.BeginGetRequestedUpdate(file, callback, asyncState);
        }
        
        private object[] OnEndGetRequestedUpdate(System.IAsyncResult result) {
            System.IO.Stream retVal = this.EndGetRequestedUpdate(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetRequestedUpdateCompleted(object state) {
            if ((this.GetRequestedUpdateCompleted != null)) {
                System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs)(state));
                this.GetRequestedUpdateCompleted(this, new GetRequestedUpdateCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetRequestedUpdateAsync(string file) {
            this.GetRequestedUpdateAsync(file, null);
        }
        
        public void GetRequestedUpdateAsync(string file, object userState) {
            if ((this.onBeginGetRequestedUpdateDelegate == null)) {
                this.onBeginGetRequestedUpdateDelegate = new System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate(this.OnBeginGetRequestedUpdate);
            }
            if ((this.onEndGetRequestedUpdateDelegate == null)) {
                this.onEndGetRequestedUpdateDelegate = new System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate(this.OnEndGetRequestedUpdate);
            }
            if ((this.onGetRequestedUpdateCompletedDelegate == null)) {
                this.onGetRequestedUpdateCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetRequestedUpdateCompleted);
            }
            base.InvokeAsync(this.onBeginGetRequestedUpdateDelegate, new object[] {
                        file}, this.onEndGetRequestedUpdateDelegate, this.onGetRequestedUpdateCompletedDelegate, userState);
        }
        
        public bool Ping() {
            return base.Channel.Ping();
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginPing(System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginPing(callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndPing(System.IAsyncResult result) {
            return base.Channel.EndPing(result);
        }
        
        private System.IAsyncResult OnBeginPing(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return this.BeginPing(callback, asyncState);
        }
        
        private object[] OnEndPing(System.IAsyncResult result) {
            bool retVal = this.EndPing(result);
            return new object[] {
                    retVal};
        }
        
        private void OnPingCompleted(object state) {
            if ((this.PingCompleted != null)) {
                System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<Chartplanner.NauticalDataService.INauticalDataService>.InvokeAsyncCompletedEventArgs)(state));
                this.PingCompleted(this, new PingCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void PingAsync() {
            this.PingAsync(null);
        }
        
        public void PingAsync(object userState) {
            if ((this.onBeginPingDelegate == null)) {
                this.onBeginPingDelegate = new System.ServiceModel.ClientBase<INauticalDataService>.BeginOperationDelegate(this.OnBeginPing);
            }
            if ((this.onEndPingDelegate == null)) {
                this.onEndPingDelegate = new System.ServiceModel.ClientBase<INauticalDataService>.EndOperationDelegate(this.OnEndPing);
            }
            if ((this.onPingCompletedDelegate == null)) {
                this.onPingCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnPingCompleted);
            }
            base.InvokeAsync(this.onBeginPingDelegate, null, this.onEndPingDelegate, this.onPingCompletedDelegate, userState);
        }
    }
}
