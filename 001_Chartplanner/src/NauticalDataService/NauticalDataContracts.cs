namespace Chartplanner.NauticalDataService {
    using System.Runtime.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="ApplicationInfo", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataService.Model")]
    public partial class ApplicationInfo {
        [DataMember] public System.Version Version { get; set; }
        [DataMember] public string Name { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NauticalDataRequest", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataService.Model")]
    public partial class NauticalDataRequest {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NauticalDataRequestV1", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataService.Model")]
    public partial class NauticalDataRequestV1 {
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NauticalDataRequestV2", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataService.Model")]
    public partial class NauticalDataRequestV2 {
        [DataMember] public int ShipId { get; set; }
        [DataMember] public string ApiKey { get; set; }
        [DataMember] public string MacAddress { get; set; }
        [DataMember] public int FromWeek { get; set; }
        [DataMember] public int FromYear { get; set; }
        [DataMember] public long MaximumPackageSize { get; set; }
        [DataMember] public string[] Publications { get; set; }
        [DataMember] public ApplicationInfo Application { get; set; }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name="NauticalDataResponse", Namespace="http://schemas.datacontract.org/2004/07/Dalmefen.Applications.WebServices.NauticalDataService.Model")]
    public partial class NauticalDataResponse {
        [DataMember] public ResponseResult ResponseResult { get; set; }
        [DataMember] public string ResultMessage { get; set; }
        [DataMember] public string DownloadUrl { get; set; }
        [DataMember] public long Length { get; set; }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetNauticalUpdateDataCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        public GetNauticalUpdateDataCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public NauticalDataResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((NauticalDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetNauticalUpdateDataV1CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        public GetNauticalUpdateDataV1CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public NauticalDataResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((NauticalDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetNauticalUpdateDataV2CompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        public GetNauticalUpdateDataV2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public NauticalDataResponse Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((NauticalDataResponse)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class GetRequestedUpdateCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        public GetRequestedUpdateCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public System.IO.Stream Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((System.IO.Stream)(this.results[0]));
            }
        }
    }

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PingCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;

        public PingCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
                base(exception, cancelled, userState) {
            this.results = results;
        }

        public bool Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
