/*
 * Holds one test session and turns simple calls from a test sequence into core action objects.
 * Each object is sent through a TestClient and tagged with the session's SessionId. Each action
 * method builds its action from TestSession, sends it and returns the ActionResult. Each
 * TS-suffixed variant returns true only for a Pass result and hands back ResultMessage through an
 * out parameter. Some TS variants reuse their ActionResult sibling, which goes through
 * SendTestResults, while others build their own action and call
 * RequestActionAndWaitToActionResult. ValidateTSL stands apart and checks a date read from a
 * FastClient against a time window.
 */
using System.Collections.Generic;
using System.Linq;
using TALSADEX.Core.Models;
using TALSADEX.Core.Models.Actions;
using TALSADEX.Core.Models.Prism;

namespace TALSADEX.TRS.Client
{
	public class TrsTestSession
	{
		/// <summary>
		/// Starts a new session with a new GUID string as SessionId and StartTime set to now. It
		/// also creates a TestClient for the given address, which defaults to a local named pipe.
		/// </summary>
		public TrsTestSession(string partNumber, string serialNumber, int operationNumber, string workOrder,
			string operatorId, string originatingClient, string testStationId, string equipmentId,
			ProcessingMode processingMode = ProcessingMode.Automatic, TestResult testResult = TestResult.Undefined, string address = "net.pipe://localhost/")
		{
			TestSession = new TestSession
			{
				SessionId = System.Guid.NewGuid().ToString(),
				TestResult = testResult,
				StartTime = System.DateTime.Now,
				PartNumber = partNumber,
				SerialNumber = serialNumber,
				OperationNumber = operationNumber,
				WorkOrder = workOrder,
				OperatorId = operatorId,
				OriginatingClient = originatingClient,
				ProcessingMode = processingMode,
				TestStationId = testStationId,
				EquipmentId = equipmentId
			};

			TestClient = new TestClient(address);
		}

		/// <summary>
		/// Wraps an existing session, so its SessionId, StartTime and other fields are kept as they
		/// are.
		/// </summary>
		public TrsTestSession(TestSession testSession, string address = "net.pipe://localhost/")
		{
			TestSession = testSession;
			TestClient = new TestClient(address);
		}

		/// <summary>
		/// A null argument is skipped, leaving that property null. This constructor never creates a
		/// TestClient, so the action methods need both values set before use.
		/// </summary>
		public TrsTestSession(TestSession testSession, TestClient testClient)
		{
			if (testSession != null)
			{
				TestSession = testSession;
			}

			if (testClient != null)
			{
				TestClient = testClient;
			}
		}

		public TestSession TestSession { get; set; }

		public TestClient TestClient { get; set; }

		public void SetTestResult(bool isPass)
		{
			// Overwrites whatever result the session held, including one passed to the
			// constructor.
			TestSession.TestResult = isPass ? TestResult.Pass : TestResult.Fail;
		}

		public void SetTestResult(string result)
		{
			// Case-insensitive substring test: "PASSED" or "Pass" gives Pass, and any other text
			// gives Fail. A null string throws NullReferenceException.
			TestSession.TestResult = result.ToLower().Contains("pass") ? TestResult.Pass : TestResult.Fail;
		}

		public ActionResult GenerateBarcode(
			string text,
			string darkColor,
			string lightColor,
			string windowTitle,
			string instructions
		)
		{
			// IsUnrecordable is set to true here and in GenerateBarcodeToFile, GenerateRSSBarcode,
			// ConvertFile and SendEmail. The Prism, Dragon, verification and digital-instruction
			// actions leave it at its default.
			var barcodeToScreenAction = new BarcodeToScreenAction(TestSession)
			{
				Text = text,
				DarkColor = darkColor,
				LightColor = lightColor,
				WindowTitle = windowTitle,
				Instructions = instructions,
				IsUnrecordable = true
			};

			// Passing SessionId alongside the action ties the request to this session on the
			// TestClient side.
			return TestClient.SendTestResults(barcodeToScreenAction, TestSession.SessionId);
		}

		public bool GenerateBarcodeTS(
			string text,
			string darkColor,
			string lightColor,
			string windowTitle,
			string instructions,
			out string resultMessage
		)
		{
			var result = GenerateBarcode(text, darkColor, lightColor, windowTitle, instructions);
			resultMessage = result.ResultMessage;
			// Only Pass counts as success, so Fail, Undefined or any other result returns false.
			return result.Result == TestResult.Pass;
		}

		public ActionResult GenerateBarcodeToFile(
			string text, string darkColor,
			string lightColor,
			string outputFilePath)
		{
			var barcodeToFileAction = new BarcodeToFileAction(TestSession)
			{
				Text = text, DarkColor = darkColor, LightColor = lightColor, OutputFilePath = outputFilePath,
				IsUnrecordable = true
			};
			// Only the output path is sent; the client side of the call decides where the image
			// file is written.
			return TestClient.SendTestResults(barcodeToFileAction, TestSession.SessionId);
		}

		public bool GenerateBarcodeToFileTS(
			string text,
			string darkColor,
			string lightColor,
			string outputFilePath,
			out string resultMessage
		)
		{
			var result = GenerateBarcodeToFile(text, darkColor, lightColor, outputFilePath);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		public ActionResult GenerateRSSBarcode(
			string text,
			string darkColor,
			string lightColor,
			string windowTitle,
			string instructions
		)
		{
			var rssBarcode = new RssBarcode(TestSession)
			{
				Text = text,
				DarkColor = darkColor,
				LightColor = lightColor,
				WindowTitle = windowTitle,
				Instructions = instructions,
				IsUnrecordable = true
			};
			return TestClient.SendTestResults(rssBarcode, TestSession.SessionId);
		}

		public bool GenerateRSSBarcodeTS(
			string text,
			string darkColor,
			string lightColor,
			string windowTitle,
			string instructions,
			out string resultMessage
		)
		{
			var result = GenerateRSSBarcode(text, darkColor, lightColor, windowTitle, instructions);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		public ActionResult ConvertFile(string originalFilePath, string convertedFilePath, FileType fileType)
		{
			var convertAction = new ConverterRequestedAction(TestSession)
			{
				OriginalFilePath = originalFilePath, ConvertedFilePath = convertedFilePath, FileType = fileType,
				IsUnrecordable = true
			};
			// The file paths are sent as given, so they must make sense to whatever reads them
			// later.
			return TestClient.SendTestResults(convertAction, TestSession.SessionId);
		}

		public bool ConvertFileTS(
			string originalFilePath,
			string convertedFilePath,
			FileType fileType,
			out string resultMessage
		)
		{
			// Builds its own ConverterRequestedAction instead of calling ConvertFile and does not
			// set IsUnrecordable, so this request carries that flag's default.
			var request = new ConverterRequestedAction(TestSession)
				{ OriginalFilePath = originalFilePath, ConvertedFilePath = convertedFilePath, FileType = fileType };
			var result = TestClient.SendTestResults(request, TestSession.SessionId);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		/// <summary>
		/// Post test results to prism
		/// </summary>
		/// <param name="operatorUsername"></param>
		/// <param name="operatorPassword"></param>
		/// <param name="prismBehavior"></param>
		/// <param name="prismAction"></param>
		/// <param name="characteristics"></param>
		/// <param name="asBuilds"></param>
		/// <returns></returns>
		public ActionResult PostResultToPrism(string operatorUsername, string operatorPassword,
			PrismBehavior prismBehavior,
			PrismAction prismAction, Characteristic[] characteristics, AsBuildsItem[] asBuilds)
		{
			// Null arrays pass through as null lists, not empty ones.
			var prismRequestedAction = new PrismRequestedAction(TestSession)
			{
				OperatorUsername = operatorUsername,
				OperatorPassword = operatorPassword,
				PrismAction = prismAction,
				Behavior = prismBehavior,
				Characteristics = (characteristics != null) ? characteristics.ToList() : null,
				AsBuildsItems = (asBuilds != null) ? asBuilds.ToList() : null
			};

			return TestClient.SendTestResults(prismRequestedAction, TestSession.SessionId);
		}

		public bool PostResultToPrismTS(string operatorUsername, string operatorPassword,
			PrismBehavior prismBehavior,
			PrismAction prismAction, CharacteristicTS[] characteristics, AsBuildsItemTS[] asBuilds, out string resultMessage)
		{
			// Unlike PostResultToPrism, null input arrays give empty lists here. Each TS item is
			// copied field by field into the core Characteristic or AsBuildsItem type.
			var characteristicsCl = new List<Characteristic>();
			var asBuildsCl = new List<AsBuildsItem>();

			if (characteristics != null)
			{
				foreach (var item in characteristics)
				{
					characteristicsCl.Add(new Characteristic
					{
						AdditionalInformation = item.AdditionalInformation,
						DefectCode = item.DefectCode,
						DefectDescription = item.DefectDescription,
						EquipmentId = item.EquipmentId,
						LongText = item.LongText,
						Result = item.Result,
						ShortText = item.ShortText,
						TestPosition = item.TestPosition,
						TestStationId = item.TestStationId
					});
				}
			}

			if (asBuilds != null)
			{
				foreach (var item in asBuilds)
				{
					asBuildsCl.Add(new AsBuildsItem
					{
						MaterialNumber = item.MaterialNumber,
						SerialNumber = item.SerialNumber,
						BatchNumber = item.BatchNumber,
						SFC = item.SFC,
						SpecialChars = item.SpecialChars,
						Quantity = item.Quantity
					});
				}
			}

			var prismRequestedAction = new PrismRequestedAction(TestSession)
			{
				OperatorUsername = operatorUsername,
				OperatorPassword = operatorPassword,
				PrismAction = prismAction,
				Behavior = prismBehavior,
				Characteristics = characteristicsCl,
				AsBuildsItems = asBuildsCl
			};

			// Sent through RequestActionAndWaitToActionResult, not SendTestResults as
			// PostResultToPrism does.
			var result = TestClient.RequestActionAndWaitToActionResult(prismRequestedAction, TestSession.SessionId);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		/// <summary>
		///     Open a Prism Operation. This will submit a Test Result for the current serial number and part number via
		///     the Test Session established in the constructor.
		/// </summary>
		/// <param name="operatorUsername"></param>
		/// <param name="operatorPassword"></param>
		/// <param name="prismBehavior"></param>
		/// <param name="resultMessage"></param>
		/// <returns></returns>
		public bool StartPrismOperationTS(string operatorUsername, string operatorPassword,
			PrismBehavior prismBehavior, out string resultMessage)
		{
			// Sends StartOperation with no characteristics or as-builds through PostResultToPrism,
			// and so through SendTestResults. StartPrismOperationSyncTS sends the same fields
			// through RequestActionAndWaitToActionResult instead.
			var result = PostResultToPrism(operatorUsername, operatorPassword, prismBehavior, PrismAction.StartOperation, null,
				null);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}
		
		public bool StartPrismOperationSyncTS(string operatorUsername, string operatorPassword,
			PrismBehavior prismBehavior, out string resultMessage)
		{
			var prismRequestedAction = new PrismRequestedAction(TestSession)
			{
				OperatorUsername = operatorUsername,
				OperatorPassword = operatorPassword,
				PrismAction = PrismAction.StartOperation,
				Behavior = prismBehavior,
				Characteristics = null,
				AsBuildsItems = null
			};
			var result = TestClient.RequestActionAndWaitToActionResult(prismRequestedAction, TestSession.SessionId);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		/// <summary>
		///     Post Pdel result to dragon. For the moment it assumes no file copy is required as a prerequisite. Depends if Dragon
		///     and the managed service are being run on the same network
		///     location
		/// </summary>
		/// <param name="filePath"></param>
		/// <param name="dragonFileSharePath"></param>
		/// <param name="deleteSourceOnSuccess"></param>
		/// <param name="userName"></param>
		/// <param name="password"></param>
		/// <returns></returns>
		public ActionResult PostResultToDragon(string filePath, string dragonFileSharePath, bool deleteSourceOnSuccess,
			string userName, string password)
		{
			// DeleteSourceOnSuccess is only carried on the action; nothing in this method touches
			// the file at filePath.
			var dragonRequestAction = new DragonRequestedAction(TestSession)
			{
				PdelFilePath = filePath,
				DragonFileSharePath = dragonFileSharePath,
				DeleteSourceOnSuccess = deleteSourceOnSuccess,
				Username = userName,
				Password = password
			};

			return TestClient.SendTestResults(dragonRequestAction, TestSession.SessionId);
		}

		public bool PostResultToDragonTS(string filePath, string dragonFileSharePath, bool deleteSourceOnSuccess,
			string userName, string password, out string resultMessage)
		{
			var result = PostResultToDragon(filePath, dragonFileSharePath, deleteSourceOnSuccess, userName,
				password);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		public ActionResult SendEmail(string fromAddress, string fromDisplayName,
			string messageBody, string subject, string toAddress)
		{
			// EmailTemplateId is always 0 here, and the subject and body are given directly.
			var emailRequestedAction = new EmailRequestedAction(TestSession)
			{
				EmailTemplateId = 0,
				FromAddress = fromAddress,
				FromDisplayName = fromDisplayName,
				MessageBody = messageBody,
				Subject = subject,
				ToAddress = toAddress,
				IsUnrecordable = true
			};

			return TestClient.SendTestResults(emailRequestedAction, TestSession.SessionId);
		}

		public bool SendEmailTS(string fromAddress, string fromDisplayName,
			string messageBody, string subject, string toAddress, out string resultMessage)
		{
			var result = SendEmail(fromAddress, fromDisplayName, messageBody, subject, toAddress);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		public ActionResult SendDigitalInstructions(string windowsTitle, int pageNumber,
			int minViewTimeSec, string buttonLabel, string documentation)
		{
			// Sent through SendTestResults, while SendDigitalInstructionsTS sends the same fields
			// through RequestActionAndWaitToActionResult.
			var emailRequestedAction = new DigitalInstructionsAction(TestSession)
			{
				WindowTitle = windowsTitle,
				PageNumber = pageNumber,
				MinViewTimeSec = minViewTimeSec,
				ButtonLabel = buttonLabel,
				DocumentLocation = documentation
			};

			return TestClient.SendTestResults(emailRequestedAction, TestSession.SessionId);
		}

		public bool SendDigitalInstructionsTS(string windowsTitle, int pageNumber,
			int minViewTimeSec, string buttonLabel, string documentation, out string resultMessage)
		{
			var digitalInstructionsAction = new DigitalInstructionsAction(TestSession)
			{
				WindowTitle = windowsTitle,
				PageNumber = pageNumber,
				MinViewTimeSec = minViewTimeSec,
				ButtonLabel = buttonLabel,
				DocumentLocation = documentation
			};

			var result = TestClient.RequestActionAndWaitToActionResult(digitalInstructionsAction,
				TestSession.SessionId);

			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		public bool VerifySerialNumberPartNumberTS(string serialNumber, string partNumber,
			string userName, string password, out string resultMessage)
		{
			// The initializer runs after the constructor, so SerialNumber and PartNumber come from
			// the arguments. A unit other than the session's can therefore be checked.
			var prismVerifyAction = new PrismVerifySNPNAction(TestSession)
			{
				SerialNumber = serialNumber,
				PartNumber = partNumber,
				OperatorUsername = userName,
				OperatorPassword = password
			};

			var result = TestClient.RequestActionAndWaitToActionResult(prismVerifyAction, TestSession.SessionId);
			resultMessage = result.ResultMessage;
			return result.Result == TestResult.Pass;
		}

		public void ClearTextReportingPageTS()
		{
			// Sends the fixed command text CLEARTEXTREPORTING, while SendMenuCommandTS passes any
			// command text through unchanged.
			TestClient.MenuCommand("CLEARTEXTREPORTING");
		}

		public void SendMenuCommandTS(string command)
		{
			TestClient.MenuCommand(command);
		}

		public bool ValidateTSL(
			string address, string factoryId, string areaId, string workstationId, int hours, int minutes,
			out string message)
		{
			// A new FastClient is created for each check using the address given here, not the
			// session's TestClient.
			var client = new FastClient(address);
			var tslDate = client.GetTslStatus(factoryId, areaId, workstationId);

			// A default(DateTime) returned from GetTslStatus is treated as a failed read.
			if (tslDate == default(System.DateTime))
			{
				message = "Unable to Read TSL Date.";
				return false;
			}

			// Seconds are dropped before the window is added. With a TSL time of 08:15:40, hours 8
			// and minutes 0, the deadline is 16:15:00, which still passes at exactly 16:15:00 and
			// fails from 16:15:01. Negative hours or minutes shorten the window.
			if (System.DateTime.Compare(new System.DateTime(tslDate.Year, tslDate.Month, tslDate.Day, tslDate.Hour, tslDate.Minute, 0) + System.TimeSpan.FromHours(hours) + System.TimeSpan.FromMinutes(minutes),
					System.DateTime.Now) < 0)
			{
				message =
					$"Test Surveillance Log Date and Time: {tslDate}. Please Resubmit TSL Before Running Tests.";
				return false;
			}

			// The message on success still reports the TSL date, so callers can show it either
			// way.
			message = $"Test Surveillance Log Date and Time: {tslDate}";
			return true;
		}

		/// <summary>
		///     Cleanly end the session
		/// </summary>
		public void EndSession()
		{
			// Only stamps EndTime and does not send, close or dispose anything, including the
			// TestClient.
			TestSession.EndTime = System.DateTime.Now;
		}
	}
}
