using System.IO;
using System.Net;

namespace Neodynamic.SDK.EPLPrinter.Printing
{



    /// <summary>
    /// Specifies the communication type between the Printer and the Computer.
    /// </summary>
    public enum CommunicationType
    {
        /// <summary>Printer is USB connected.</summary>
        USB,

        /// <summary>Printer is Serial (RS-232) connected.</summary>
        Serial,

        /// <summary>Printer is Parallel (considered as Serial (RS-232) connected).</summary>
        Parallel,

        /// <summary>Printer is Network connected.</summary>
        Network,

        /// <summary>Printer communication uses direct Windows printer driver API. This is used for Windows driver printers.</summary>
        PrinterDriver,

        /// <summary>Printer communication is through a stream</summary>
        Stream,
    }

    /// <summary>
    /// Defines serial port Handshake options
    /// </summary>
    /// <remarks>
    /// <para>
    /// Handshaking protocols function to start and stop data transmission at the proper time, so that data is not lost. 
    /// Having the correct Handshake setting is also important. It is important to note that handshaking can be established on the receiving device by using either or both hardware and software methods — either RTS or XON/XOFF.
    /// </para>    
    /// 
    /// <para>
    /// <para>XON/XOFF</para>
    /// 
    /// Software Handshaking — XON/XOFF
    /// Two control characters, XON and XOFF, are sent from the receiving device to stop or resume data transmission. 
    /// When the receiver reads data too fast for processing or memory storage capacity, 
    /// it transmits an XOFF (Ctrl-S) signal to the sending computer telling it to stop transmitting. 
    /// After more data is processed and the receiving buffer has emptied, the receiver transmits and XON (Ctrl-Q) signal telling the sending device to resume transmission.
    /// Software Handshaking is achieved by automatic and continuous exchange of data bytes or control characters between the computer transmitter and the peer device.
    /// For purposes of software handshaking, control characters DLE and DC4, as prescribed by UN/CEFACT UNECE Recommendation # 25, can be used.
    /// 
    /// 
    /// Hardware Handshaking — RTS
    /// RTS/CTS hardware handshaking is achieved via the RTS and CTS signal lines.
    /// When the receiver reads data too fast for processing or memory storage capacity, it turns the RTS (Request to Send) signal off, indicating to the sending computer to stop transmitting. 
    /// When the receiving buffer has been emptied, the receiver resumes the RTS signal and the sending computer resumes transmission.
    /// It is important to note that both the receiver and transmitter use the RTS pin. The transmitter side reads the logic level of the signal as CTS, and the receiver side reads it as RTS.
    /// </para>
    /// </remarks>
    public enum SerialPortHandshake
    {

        /// <summary>No flow control.</summary>
        None,


        /// <summary>Software flow control.</summary>
        /// <remarks>
        /// Software Handshaking control (XOn and XOff) is achieved by automatic and continuous exchange of data bytes or control characters between the computer transmitter and the peer device.
        /// The receiving device sends an XOFF (0x13) and XON (0x11) control character to stop and resume data transmission respectively, to accommodate for receiving buffer overrun. 
        /// Sometimes, control characters DLE (0x10) and DC4 (0x14), as prescribed by UN/CEFACT UNECE Recommendation # 25, are used.</remarks>
        XOnXOff,

        /// <summary>Hardware flow control by using Request-to-Send (RTS) signal.</summary>
        /// <remarks>
        /// Hardware flow-control is achieved via the RTS/CTS (Request to Send / Clear to Send) signal lines.
        /// RTS is sent from transmitter to receiver to indicate that data are available.
        /// Receiver acknowledges by sending CTS when it is ready to receive. 
        /// When receiving buffer is full, the receiver turns the RTS signal off, indicating to the sending computer to stop transmitting.
        /// When the receiving buffer has been emptied, the receiver resumes the RTS signal again and the sending computer resumes transmission.
        /// </remarks>
        RequestToSend,


        /// <summary>Both XOnXOff and RequestToSend. 
        /// Uses both software and hardware flow control. 
        /// It uses XOnXOff for receiving and RequestToSend for sending.</summary>            
        RequestToSendXOnXOff,
    }



    /// <summary>
    /// Defines serial port parity types
    /// </summary>
    /// <remarks>
    /// Serial data communication characters can have an additional bit in them, usually after all of the data bits and before the stop bit. 
    /// This bit is called the parity bit and has an important purpose. It enables the receiving computer to test for transmission errors without using more sophisticated error checking methods. 
    /// Mark and space parity do not perform error detection, as they are constants; thus, both are not common.
    /// </remarks>
    public enum SerialPortParity
    {
        /// <summary>No parity check occurs.</summary>
        /// <remarks>This is the default value.</remarks>
        None,

        /// <summary>Sets the parity bit so that the count of bits set is an odd number.</summary>        
        Odd,

        /// <summary>Sets the parity bit so that the count of bits set is an even number.</summary>        
        Even,

        /// <summary>Leaves the parity bit set to 1.</summary>        
        Mark,

        /// <summary>Leaves the parity bit set to 0.</summary>              
        Space
    }







    /// <summary>
    /// Specifies the number of stop bits used for serial port communication.
    /// </summary>
    public enum SerialPortStopBits
    {
        /// <summary>No stop bit.</summary>        
        None,

        /// <summary>One stop bit.</summary>
        /// <remarks>This is the default value.</remarks>
        One,

        /// <summary>Two stop bits.</summary>
        Two,

        /// <summary>1.5 stop bits.</summary>
        OnePointFive,
    }



    /// <summary>
    /// Represents all the communication settings between the Printer and the Computer.
    /// </summary>
    public class PrinterCommunication
    {
        /// <summary>
        /// Starts as USB, so a new instance targets a USB printer until the type is changed; the
        /// serial, parallel and network fields below keep their defaults whatever type is chosen.
        /// </summary>
        private CommunicationType _communicationType = CommunicationType.USB;
        private string _sParallelPortName = "LPT1";
        /// <summary>
        /// IPAddress.None is a placeholder meaning no network address has been given yet, so
        /// Network communication needs this set before use.
        /// </summary>
        private IPAddress _ipAddress = IPAddress.None;
        /// <summary>
        /// Left at 0 until set; the NetworkPort setter only accepts 0 through 65535, but this
        /// initial 0 never passes through it.
        /// </summary>
        private int _iPort;
        /// <summary>
        /// Default network timeout of 1500 milliseconds, that is 1.5 seconds.
        /// </summary>
        private int _iTimeout = 1500;
        private string _sSerialPortName = "COM1";
        /// <summary>
        /// Serial defaults form 9600 baud, no parity, one stop bit, 8 data bits with XOn/XOff flow
        /// control; each must match the printer's own setting or data is garbled or lost.
        /// </summary>
        private int _iBaudRate = 9600;
        private SerialPortParity _oParity = SerialPortParity.None;
        private SerialPortStopBits _oStopBits = SerialPortStopBits.One;
        private int _iDataBits = 8;
        /// <summary>
        /// Flow control defaults to XOnXOff rather than None, so the printer can pause the sender
        /// when its buffer fills.
        /// </summary>
        private SerialPortHandshake _oHandshake = SerialPortHandshake.XOnXOff;
        /// <summary>
        /// Null until a caller assigns one; it is only meaningful when CommunicationType is Stream.
        /// </summary>
        private Stream _aStream = null;
        

        /// <summary>
        /// Gets or sets the CommunicationType.
        /// <para>
        /// Valid values are USB, Serial, Parallel, Network, PrinterDriver or Stream
        /// </para>
        /// </summary>
        /// <remarks>
        /// You set the CommunicationType according to the physical connection between the Printer and the computer. 
        /// More specifically: if the printer is connected to the computer's USB port (or a USB-to-Serial connector), then you can set the CommunicationType to either USB or PrinterDriver type.
        /// In contrast, if the printer is connected to the computer's Serial port, then you can set the CommunicationType to either Serial or PrinterDriver.
        /// In addition, for printers that have WiFi or Ethernet connection you can set the CommunicationType to Network or PrinterDriver.
        /// Note that while you specify here the type of communication, you have to specify the actual communication settings using the matching properties of this object.
        /// For example, when you set the CommunicationType to CommunicationType.Serial, you have to specify the Serial communication settings using the SerialPort properties.
        /// </remarks>
        public CommunicationType CommunicationType
        {
            get
            {
                return _communicationType;
            }
            set
            {
                // No check ties the type to the other settings; switching type keeps every serial,
                // parallel, network and stream value as it was.
                _communicationType = value;
            }
        }


        /// <summary>
        /// Gets or sets the COM port name, for example "COM1", to be used when the printer is Serial connected.
        /// </summary>
        public string SerialPortName
        {
            get
            {
                return this._sSerialPortName;
            }
            set
            {
                // Stored as given, with no check that the name exists or is well formed; null and
                // empty are accepted too.
                this._sSerialPortName = value;
            }
        }


        /// <summary>
        /// Gets or sets the Baud rate (in bits per second) to be used when the printer is Serial connected.
        /// </summary>
        /// <remarks>This property should be set to the same value that the printer's "Baud" setting is set to.</remarks>        
        public int SerialPortBaudRate
        {
            get
            {
                return this._iBaudRate;
            }
            set
            {
                // Any int is accepted, including zero or negative values; the value is not checked
                // against supported baud rates.
                this._iBaudRate = value;
            }
        }



        /// <summary>
        /// Gets or sets the parity-checking protocol.
        /// </summary>        
        public SerialPortParity SerialPortParity
        {
            get
            {
                return this._oParity;
            }
            set
            {
                this._oParity = value;
            }
        }



        /// <summary>
        /// Gets or sets the standard number of stop bits per byte.
        /// </summary>        
        public SerialPortStopBits SerialPortStopBits
        {
            get
            {
                return this._oStopBits;
            }
            set
            {
                this._oStopBits = value;
            }
        }


        /// <summary>
        /// Gets or sets the standard length of data bits per byte.
        /// <para> This property should be set to the same value that the printer's "Data Bits" setting is set to.</para>
        /// </summary>
        /// <remarks> This property should be set to the same value that the printer's "Data Bits" setting is set to.</remarks>        
        public int SerialPortDataBits
        {
            get
            {
                return this._iDataBits;
            }
            set
            {
                // Not range-checked, so values outside what a serial port supports are stored as
                // given.
                this._iDataBits = value;
            }
        }


        /// <summary>
        /// Gets or sets the serial port data flow control.
        /// <para>
        /// Handshaking protocols function to start and stop data transmission at the proper time, so that data is not lost. 
        /// Having the correct Handshake setting is also important. It is important to note that handshaking can be established on the receiving device by using either or both hardware and software methods - either RTS or XON/XOFF.
        /// </para>
        /// </summary>
        public SerialPortHandshake SerialPortFlowControl
        {
            get
            {
                return this._oHandshake;
            }
            set
            {
                this._oHandshake = value;
            }
        }


        /// <summary>
        /// Gets or sets the parallel port name, for example "LPT1", to be used for Parallel physical connection type.
        /// </summary>
        public string ParallelPortName
        {
            get
            {
                return this._sParallelPortName;
            }
            set
            {
                this._sParallelPortName = value;
            }
        }




        /// <summary>
        /// Gets or sets the network IP address to be used when the printer is Network connected.
        /// </summary>        
        public IPAddress NetworkIPAddress
        {
            get
            {
                return this._ipAddress;
            }
            set
            {
                // Null is accepted and replaces the IPAddress.None default.
                this._ipAddress = value;
            }
        }


        /// <summary>
        /// Gets or sets the network port to be used when the printer is Network connected.
        /// </summary>
        public int NetworkPort
        {
            get
            {
                return this._iPort;
            }
            set
            {
                // The accepted range 0 to 65535 is the full 16-bit TCP port range, and 0 is
                // allowed here.
                if ((value >= 0) && (value <= 65535))
                {
                    this._iPort = value;
                }
                else
                {
                    // Values outside 0 to 65535 throw, and the previous port is kept.
                    throw new System.ArgumentOutOfRangeException("Port");
                }
            }
        }


        /// <summary>
        /// Gets or sets the milliseconds to wait to timeout the network request while communicating to a Network connected printer.
        /// </summary>
        public int NetworkTimeout
        {
            get
            {
                return this._iTimeout;
            }
            set
            {
                // Negative values are clamped rather than rejected, so setting -500 stores 0.
                this._iTimeout = (value < 0) ? 0 : value;
            }
        }


        /// <summary>
        /// Gets or sets a value specifying the printer Stream being used.
        /// </summary>        
        public Stream Stream
        {
            get
            {
                return _aStream;
            }

            set
            {
                // The stream is held by reference only; this class neither opens nor disposes it,
                // so its lifetime stays with the caller.
                _aStream = value;
            }
        }


    }
}
