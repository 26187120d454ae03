namespace Torvitec.GuidedElectronicsUnit
{
	/// <summary>
	/// This is a general reset state.
	/// </summary>
	public enum ResetState
	{
		/// <summary>
		/// The subsytem is not being reset.
		/// </summary>
		Inactive = 0,

		/// <summary>
		/// The subsystem is being reset.
		/// </summary>
		Active = 1,
	}
}
namespace Torvitec.GuidedElectronicsUnit
{
	/// <summary>
	/// This is the general signal state.
	/// </summary>
	public enum SignalState
	{
		/// <summary>
		/// The low signal state.
		/// </summary>
		Low = 0,

		/// <summary>
		/// The high signal state.
		/// </summary>
		High = 1,
	}
}
namespace Torvitec.GuidedElectronicsUnit
{
	/// <summary>
	/// The bits for a write to the SDLC registers.
	/// </summary>
	public enum SdlcControlBits
	{
		/// <summary>
		/// Inhibit the SDLC Tx interface.
		/// </summary>
		TxInhibit = 0x1,

		/// <summary>
		/// Abort the transfer.
		/// </summary>
		TxAbort = 0x2,

		/// <summary>
		/// End of Tx frame.
		/// </summary>
		TxEndFrame = 0x4,

		/// <summary>
		/// Inhibit the SDLC Rx interface.
		/// </summary>
		RxInhibit = 0x8,

		/// <summary>
		/// Abort the transfer.
		/// </summary>
		RxAbort = 0x10,

		/// <summary>
		/// Internal loopback.
		/// </summary>
		InternalLoopback = 0x20,

		/// <summary>
		/// Echo loopback.
		/// </summary>
		EchoLoopback = 0x40,

		/// <summary>
		/// The station address to use on Tx.
		/// </summary>
		StationAddress = -16777216,
	}
}
namespace Torvitec.GuidedElectronicsUnit
{
	/// <summary>
	/// The bits for a read from the SDLC registers.
	/// </summary>
	public enum SdlcStatusBits
	{
		/// <summary>
		/// Tx is active.
		/// </summary>
		TxActive = 1,

		/// <summary>
		/// Tx FIFO is full.
		/// </summary>
		TxFifoFull = 2,

		/// <summary>
		/// Tx FIFO is empty.
		/// </summary>
		TxFifoEmpty = 4,

		/// <summary>
		/// Tx FIFO overflow.
		/// </summary>
		TxFifoOverflowed = 8,

		/// <summary>
		/// Rx is active.
		/// </summary>
		RxActive = 16,

		/// <summary>
		/// Rx FIFO is empty.
		/// </summary>
		RxFifoEmpty = 64,

		/// <summary>
		/// Rx FIFO is full.
		/// </summary>
		RxFifoFull = 32,

		/// <summary>
		/// Rx FIFO overflow.
		/// </summary>
		RxFifoOverflowed = 128,

		/// <summary>
		/// Unexpected station address.
		/// </summary>
		RxBadAddressError = 0x100,

		/// <summary>
		/// Message done.
		/// </summary>
		RxMessageDone = 512,

		/// <summary>
		/// FCS error.
		/// </summary>
		RxMessageFcsError = 0x400,

		/// <summary>
		/// Message aborted.
		/// </summary>
		RxMessageAborted = 0x800,

		/// <summary>
		/// Internal loopback.
		/// </summary>
		InternalLoopback = 0x1000,

		/// <summary>
		/// Echo loopback.
		/// </summary>
		EchoLoopback = 0x2000,

		/// <summary>
		/// Tx inhibited.
		/// </summary>
		TxInhibited = 0x4000,

		/// <summary>
		/// Rx inhibited.
		/// </summary>
		RxInhibited = 0x8000,

		/// <summary>
		/// DR registered a witer before prior contents read.
		/// </summary>
		DrOverrunError = 0x10000,
	}
}
