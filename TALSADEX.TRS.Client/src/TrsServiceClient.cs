/*
 * Wraps the generated WCF proxy so callers pass core model actions and get a core ActionResult
 * back instead of a transport exception. Each action method gets a new proxy from
 * GetTrsServiceClient and opens it if needed. It then translates the core action into its
 * data-contract type, calls the matching service operation and translates the reply back.
 * Conversion and Dragon calls read local files into memory streams before the call, and the
 * barcode-to-file and conversion calls write the returned DataStream to a local path afterwards.
 * In every action method an exception aborts the proxy and comes back as a Fail result carrying
 * the exception message and the caller's original action. InquireServiceStatus is the exception:
 * it rethrows instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using TALSADEX.Core.Models;
using TALSADEX.Core.Models.Actions;
using TALSADEX.TRS.Client.TrsDomainService;
using ActionResult = TALSADEX.Core.Models.ActionResult;
using BarcodeRequestedAction = TALSADEX.Core.Models.Actions.BarcodeRequestedAction;
using BarcodeToFileAction = TALSADEX.Core.Models.Actions.BarcodeToFileAction;
using BarcodeToScreenAction = TALSADEX.Core.Models.Actions.BarcodeToScreenAction;
using ConverterRequestedAction = TALSADEX.Core.Models.Actions.ConverterRequestedAction;
using DigitalInstructionsAction = TALSADEX.Core.Models.Actions.DigitalInstructionsAction;
using DragonRequestedAction = TALSADEX.Core.Models.Actions.DragonRequestedAction;
using EmailRequestedAction = TALSADEX.Core.Models.Actions.EmailRequestedAction;
using Prism = TALSADEX.Core.Models.Prism;
using PrismRequestedAction = TALSADEX.Core.Models.Actions.PrismRequestedAction;
using PrismVerifySNPNAction = TALSADEX.Core.Models.Actions.PrismVerifySNPNAction;
using RequestedAction = TALSADEX.Core.Models.RequestedAction;
using RssBarcode = TALSADEX.Core.Models.Actions.RssBarcode;
using TestResult = TALSADEX.Core.Models.TestResult;
using TestSession = TALSADEX.Core.Models.TestSession;

namespace TALSADEX.TRS.Client
{
	/// <summary>
	/// GetTrsServiceClient, IsAddress and NameOrAddress come from EptsClientBase; each call here
	/// creates and disposes its own proxy, so no channel is kept between calls.
	/// </summary>
	public class TrsServiceClient : EptsClientBase
	{
		/// <summary>
		/// The default is a net.tcp address ending in a slash, and GetEpStatusClient appends
		/// "EPStatus" straight onto NameOrAddress, so a custom address should end in "/" as well.
		/// </summary>
		public TrsServiceClient(string nameOrAddress = @"net.tcp://localhost:9021/TrsServer/")
			: base(nameOrAddress)
		{
		}

		public ActionResult PrismVerifySNPN(PrismVerifySNPNAction prismVerifySNPNAction)
		{
			// The using block disposes the proxy on both the normal return and the catch path.
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					// Open is skipped when the proxy is already Opened, because calling Open on an
					// opened ClientBase throws InvalidOperationException.
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					// The translator returns a general data-contract request. The cast on the next
					// line throws if the translation produced another type, and that exception
					// ends up in the catch as a Fail result.
					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction(prismVerifySNPNAction);
					return DataContracts.Translate.FromActionResult.ToActionResult(proxy.PrismVerifySNPN((DataContracts.PrismVerifySNPNAction)request));
				}
				catch (Exception ex)
				{
					// Aborting first moves the channel to Closed, so the Dispose at the end of the
					// using block does not try a graceful close on a faulted channel.
					proxy.Abort();
					// This failure result is built locally rather than by the service: Data is
					// empty, EndTime is the local time of the failure, and ResultMessage is the
					// exception text.
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = prismVerifySNPNAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		/// <summary>
		///     Prism Post command
		/// </summary>
		/// <param name="prismRequestedAction"></param>
		/// <returns></returns>
		public ActionResult SendToPrism(PrismRequestedAction prismRequestedAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(prismRequestedAction);

					return DataContracts.Translate.FromActionResult.ToActionResult(proxy.SendToPrism((DataContracts.PrismRequestedAction)request));
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = prismRequestedAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		/// <summary>
		/// Generate Barcode Image that will be serialized
		/// </summary>
		/// <param name="barcodeRequestedAction"></param>
		/// <returns></returns>
		public ActionResult GenerateBarcode(BarcodeToScreenAction barcodeRequestedAction)
		{
			// Without the cast, overload resolution would choose this same method again and
			// recurse; the cast sends the call to the BarcodeRequestedAction overload.
			return GenerateBarcode((BarcodeRequestedAction)barcodeRequestedAction);
		}

		public ActionResult GenerateBarcode(BarcodeRequestedAction barcodeRequestedAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(barcodeRequestedAction);

					// The reply is translated back before returning, so callers only see core
					// model types.
					return DataContracts.Translate.FromActionResult.ToActionResult(proxy.GenerateBarcode((DataContracts.BarcodeRequestedAction) request));
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = barcodeRequestedAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		/// <summary>
		///     Generate a barcode an return the file path to the barcode image.
		/// </summary>
		/// <param name="barcodeToFileAction"></param>
		/// <returns></returns>
		public ActionResult GenerateBarcodeToFile(BarcodeToFileAction barcodeToFileAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(barcodeToFileAction);

					// The translated result's DataStream is written to OutputFilePath before
					// returning. If the stream is null or the write fails, the catch returns a
					// Fail result in place of the service's reply.
					var result = DataContracts.Translate.FromActionResult.ToActionResult(proxy.GenerateBarcodeToFile((DataContracts.BarcodeToFileAction)request));

					//write to the output
					CopyStreamIntoFile(result.DataStream, barcodeToFileAction.OutputFilePath);
					return result;
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = barcodeToFileAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}
		
		public ActionResult GenerateRssBarcode(RssBarcode rssBarcodeAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(rssBarcodeAction);

					// This method is spelled GenerateRssBarcode, but it calls the contract
					// operation GenerateRSSBarcode.
					return DataContracts.Translate.FromActionResult.ToActionResult(proxy.GenerateRSSBarcode((DataContracts.RssBarcode)request));
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = rssBarcodeAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		/// <summary>
		/// Post Pdel to dragon
		/// </summary>
		/// <param name="dragonRequestedAction"></param>
		/// <returns></returns>
		public ActionResult SendToDragon(DragonRequestedAction dragonRequestedAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					//read the pdel file
					dragonRequestedAction.PdelFileContent = ReadFileIntoStream(dragonRequestedAction.PdelFilePath);

					// The Pdel file is read before the proxy is opened, so a missing file fails
					// without contacting the server. An empty PdelFilePath leaves PdelFileContent
					// null.
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(dragonRequestedAction);

					return DataContracts.Translate.FromActionResult.ToActionResult(proxy.SendToDragon((DataContracts.DragonRequestedAction) request));
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = dragonRequestedAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		/// <summary>
		/// Convert File.
		/// </summary>
		/// <param name="converterRequestedAction"></param>
		/// <returns></returns>
		public ActionResult ConvertFile(ConverterRequestedAction converterRequestedAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					//add the file content to the request
					converterRequestedAction.OriginalFileContent = ReadFileIntoStream(converterRequestedAction.OriginalFilePath);
					// Each path may be empty, and ReadFileIntoStream then yields null, so a
					// conversion with no StyleFilePath sends StyleFileContent as null.
					converterRequestedAction.StyleFileContent = ReadFileIntoStream(converterRequestedAction.StyleFilePath);

					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(converterRequestedAction);

					var result = DataContracts.Translate.FromActionResult.ToActionResult(proxy.ConvertFile((DataContracts.ConverterRequestedAction) request));

					// The converted bytes are written to ConvertedFilePath, replacing any file
					// already there.
					CopyStreamIntoFile(result.DataStream, converterRequestedAction.ConvertedFilePath);
					return result;
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = converterRequestedAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		public ActionResult SendEmail(EmailRequestedAction emailRequestedAction)
		{
			using (var proxy = GetTrsServiceClient())
			{
				try
				{
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					var request = DataContracts.Translate.FromRequestedAction.ToRequestedAction
						(emailRequestedAction);

					return DataContracts.Translate.FromActionResult.ToActionResult(proxy.SendEmail((DataContracts.EmailRequestedAction) request));
				}
				catch (Exception ex)
				{
					proxy.Abort();
					return new ActionResult
					{
						Data = string.Empty,
						EndTime = DateTime.Now,
						RequestedAction = emailRequestedAction,
						Result = TestResult.Fail,
						ResultMessage = ex.Message
					};
				}
			}
		}

		/// <summary>
		/// Builds a flat key/value view of the server status: "Message" holds status.Message, and
		/// each StatValues entry follows it. The method returns null when IsAlive reports false.
		/// Unlike the action methods, it aborts the proxy and rethrows on failure.
		/// </summary>
		public Dictionary<string, string> InquireServiceStatus()
		{
			using (var proxy = GetEpStatusClient())
			{
				try
				{
					if (proxy.State != CommunicationState.Opened)
					{
						proxy.Open();
					}

					if (proxy.IsAlive())
					{
						var status = proxy.GetServiceStatus();
						var result = new Dictionary<string, string> { { "Message", status.Message } };
						foreach (var item in status.StatValues)
						{
							// Dictionary.Add throws ArgumentException on a duplicate key, so a
							// StatValues entry named "Message" or a repeated key makes the catch
							// abort and rethrow.
							result.Add(item.Key, item.Value);
						}

						return result;
					}

					return null;
				}
				catch (Exception)
				{
					proxy.Abort();
					throw;
				}
			}
		}

		private EPStatusClient GetEpStatusClient()
		{
			//Is an address
			if (IsAddress)
			{
				return new EPStatusClient(new NetTcpBinding(SecurityMode.None), new EndpointAddress(new Uri(NameOrAddress + "EPStatus"), EndpointIdentity.CreateDnsIdentity("localhost")));
			}

			//should be configured
			return new EPStatusClient(NameOrAddress + "_EPStatus");
		}

		/// <summary>
		/// Loads the whole file into memory. A null or empty path returns null instead of throwing,
		/// while File.ReadAllBytes throws for a missing file.
		/// </summary>
		private static Stream ReadFileIntoStream(string filePath)
		{
			if (!string.IsNullOrEmpty(filePath))
			{
				return new MemoryStream(File.ReadAllBytes(filePath));
			}

			return null;
		}

		/// <summary>
		/// File.Create truncates any existing file at filePath before the copy.
		/// </summary>
		private static void CopyStreamIntoFile(Stream stream, string filePath)
		{
			using (var fileStream = File.Create(filePath))
			{
				// The stream is rewound before copying, so the whole content is written even if
				// its position was left at the end. This requires a seekable stream.
				stream.Seek(0, SeekOrigin.Begin);
				stream.CopyTo(fileStream);
			}
		}
	}
}
