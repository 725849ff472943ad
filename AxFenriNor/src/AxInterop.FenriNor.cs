/*
 * Hosts a COM ActiveX control inside Windows Forms through AxHost and forwards calls to it.
 * AttachInterfaces casts the created control to _DFenriNor and stores it in ocx. Each public
 * method checks ocx and then passes its call straight to the COM object. CreateSink creates an
 * event multicaster and advises it on the control's _DFenriNorEvents connection point, and
 * DetachSink disconnects it again. Failures in these three setup and teardown overrides are
 * swallowed, so later calls show the result of a failed setup.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
namespace AxFenriNor
{
    /// <summary>
    /// This GUID matches the string passed to the base constructor; AxHost uses it to identify the
    /// COM class to create.
    /// </summary>
    [System.Windows.Forms.AxHost.ClsidAttribute("{5b1ce9e7-acbc-4ccf-8854-c208ffac99b4}")]
    [System.ComponentModel.DesignTimeVisibleAttribute(true)]
    public class AxFenriNor : System.Windows.Forms.AxHost
    {
        /// <summary>
        /// Assigned only in AttachInterfaces. It stays null before that runs or if the cast fails,
        /// which is why every forwarding method checks it first.
        /// </summary>
        private FenriNor._DFenriNor ocx;
        private AxFenriNorEventMulticaster eventMulticaster;
        /// <summary>
        /// Holds the connection made in CreateSink until DetachSink calls Disconnect on it to end
        /// event delivery.
        /// </summary>
        private System.Windows.Forms.AxHost.ConnectionPointCookie cookie;
        /// <summary>
        /// The base constructor receives the CLSID without braces, and AxHost creates the COM
        /// object from it later, not here.
        /// </summary>
        public AxFenriNor() : 
                base("5b1ce9e7-acbc-4ccf-8854-c208ffac99b4")
        {
            // Routes AxHost's about-box request to the AboutBox method below, so that request goes
            // through the same null check on ocx.
            this.SetAboutBoxDelegate(new System.Windows.Forms.AxHost.AboutBoxDelegate(this.AboutBox));
        }
        /// <summary>
        /// Each method below follows this pattern. A call made before the control exists, or after
        /// a failed cast in AttachInterfaces, raises InvalidActiveXStateException with the method
        /// name instead of a NullReferenceException. Otherwise the arguments reach the COM method
        /// unchanged and its result comes back unchanged.
        /// </summary>
        public virtual int ConnectCom(string portName, int baudRate, short flowControl)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConnectCom", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConnectCom(portName, baudRate, flowControl);
        }
        public virtual int ConnectTcp(string ipAddress, short netSocket)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ConnectTcp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ConnectTcp(ipAddress, netSocket);
        }
        public virtual int Disconnect()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Disconnect", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Disconnect();
        }
        public virtual int Send(string command)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Send", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Send(command);
        }
        public virtual string Receive()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("Receive", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.Receive();
        }
        public virtual int SendFrame(string requestId, string requestParams)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SendFrame", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SendFrame(requestId, requestParams);
        }
        public virtual string ReceiveFrame()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("ReceiveFrame", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.ReceiveFrame();
        }
        public virtual int SendFile(string fileName, int readOn)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("SendFile", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.SendFile(fileName, readOn);
        }
        public virtual string GetCRC(string request)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetCRC", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetCRC(request);
        }
        public virtual string GetToken()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetToken", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetToken();
        }
        public virtual string CreateFrame(string requestId, string requestParams)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CreateFrame", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.CreateFrame(requestId, requestParams);
        }
        public virtual int LogBegin(int data_log, int entry_log)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LogBegin", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.LogBegin(data_log, entry_log);
        }
        public virtual int LogEnd()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("LogEnd", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.LogEnd();
        }
        public virtual string WaitForResponse(int timeout, int parser)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("WaitForResponse", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.WaitForResponse(timeout, parser);
        }
        public virtual string GetParamValue(string command, string paramID)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetParamValue", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetParamValue(command, paramID);
        }
        public virtual string GetErrText(int errCode)
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("GetErrText", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.GetErrText(errCode);
        }
        /// <summary>
        /// CleanUp returns nothing, so this wrapper reports failure only through the null-check
        /// exception or an exception from the COM call itself.
        /// </summary>
        public virtual void CleanUp()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("CleanUp", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.CleanUp();
        }
        public virtual string FenriNorGetVersion()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("FenriNorGetVersion", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            return this.ocx.FenriNorGetVersion();
        }
        /// <summary>
        /// Besides direct calls, this runs through the delegate set in the constructor.
        /// </summary>
        public virtual void AboutBox()
        {
            if ((this.ocx == null))
            {
                throw new System.Windows.Forms.AxHost.InvalidActiveXStateException("AboutBox", System.Windows.Forms.AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }
        protected override void CreateSink()
        {
            // The multicaster must implement _DFenriNorEvents, the same interface type passed to
            // the cookie, or the connection-point advise fails.
            try
            {
                // The multicaster must exist before the cookie is built, because the
                // ConnectionPointCookie constructor advises the sink object it is given.
                this.eventMulticaster = new AxFenriNorEventMulticaster(this);
                // The empty catch hides any failure here. In that case cookie stays unset and the
                // host runs without receiving events.
                this.cookie = new System.Windows.Forms.AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(FenriNor._DFenriNorEvents));
            }
            catch (System.Exception)
            {
            }
        }
        protected override void DetachSink()
        {
            try
            {
                // If CreateSink failed, cookie is null and this call throws. The empty catch
                // absorbs that, so teardown continues either way.
                this.cookie.Disconnect();
            }
            catch (System.Exception)
            {
            }
        }
        protected override void AttachInterfaces()
        {
            try
            {
                // GetOcx returns the underlying COM object. If it does not implement _DFenriNor,
                // the cast throws, the catch hides it, and ocx stays null, so every later method
                // call raises InvalidActiveXStateException.
                this.ocx = ((FenriNor._DFenriNor)(this.GetOcx()));
            }
            catch (System.Exception)
            {
            }
        }
    }
    /// <summary>
    /// With ClassInterfaceType.None, COM sees only the interfaces this class implements, here
    /// _DFenriNorEvents, and no generated class interface. That matches the interface type
    /// CreateSink gives the cookie.
    /// </summary>
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class AxFenriNorEventMulticaster : FenriNor._DFenriNorEvents
    {
        /// <summary>
        /// Set once from the constructor argument; CreateSink passes the hosting AxFenriNor
        /// instance.
        /// </summary>
        private AxFenriNor parent;
        public AxFenriNorEventMulticaster(AxFenriNor parent)
        {
            this.parent = parent;
        }
    }
}
