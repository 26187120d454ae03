/*
 * Converts a requested action between its core model and its wire contract, with one
 * ToRequestedAction overload for each direction, chosen by the static type of the argument. Each
 * overload runs a chain of type tests, and the first match builds the counterpart. That
 * counterpart gets the shared fields (Id, ProfileId, IsRequired, IsUnrecordable and the test
 * session) plus the fields of its own type. The session goes through FromTestSession, and the
 * Prism lists go through FromCharacteristic and FromAsBuildsItem. Streams become byte arrays on
 * the way out and MemoryStreams on the way back, ProfileId switches between string and int, and a
 * null input or an unmatched type gives null.
 */
using System;
using System.Linq;
using TALSADEX.Core.Models.Actions;
using TALSADEX.DataContracts.Translate.Prism;

namespace TALSADEX.DataContracts.Translate
{
    /// <summary>
    /// Static translators between the core action models and their wire contracts, one branch per
    /// concrete action type in each direction. A new action type needs a branch in both methods, or
    /// it silently translates to null.
    /// </summary>
    public static class FromRequestedAction // convert back and forth
    {
        //Convert from core model to data contract
        public static RequestedAction ToRequestedAction(this TALSADEX.Core.Models.RequestedAction from)
        {
            // cannot translate a null object
            if (from == null)
            {
                // The method is an extension on the core action, so it can be called on a null
                // reference as action.ToRequestedAction() and still reach this check instead of
                // throwing.
                return null;
            }

            // Branches are tested in order with "is", so a subtype must be checked before any type
            // it derives from. Moving a base-type check higher would send subtypes through the
            // base branch and drop their extra fields.
            if (from is TALSADEX.Core.Models.Actions.BarcodeToFileAction)
            {
                // This cast cannot fail, because the "is" test above has just matched this type.
                // The same holds for every cast that follows an "is" test below.
                TALSADEX.Core.Models.Actions.BarcodeToFileAction ra = (TALSADEX.Core.Models.Actions.BarcodeToFileAction)from;
                // ProfileId is a string in the core model and an int on the wire. Null, empty or
                // non-numeric text becomes 0, because TryParse also writes 0 on failure. For
                // example "42" gives 42, while "abc" and "99999999999" both give 0.
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // Unqualified action names in this class resolve to the contract types, as the
                // return type shows. That is why every core type here is written out with its full
                // namespace.
                return new BarcodeToFileAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    OutputFilePath = ra.OutputFilePath,
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };
            }

            // RssBarcode is checked ahead of the screen and plain barcode branches so that
            // WindowTitle and Instructions are carried across.
            if (from is TALSADEX.Core.Models.Actions.RssBarcode)
            {
                // On top of the shared barcode fields, this branch adds WindowTitle and
                // Instructions. It has no OutputFilePath, unlike the file branch above.
                TALSADEX.Core.Models.Actions.RssBarcode ra = (TALSADEX.Core.Models.Actions.RssBarcode)from;
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // FromTestSession.ToTestSession picks its contract-producing overload here,
                // because from.TestSession has the core session type. A null core session becomes
                // a null contract session.
                return new RssBarcode()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable,
                    WindowTitle = ra.WindowTitle,
                    Instructions = ra.Instructions
                };
            }

            // BarcodeToScreenAction is checked before BarcodeRequestedAction so that its window
            // title and instructions are kept.
            if (from is TALSADEX.Core.Models.Actions.BarcodeToScreenAction)
            {
                TALSADEX.Core.Models.Actions.BarcodeToScreenAction ra = (TALSADEX.Core.Models.Actions.BarcodeToScreenAction)from;
                // A leading sign is accepted, so "-5" gives -5, and spaces around the digits are
                // accepted too, so " 8 " gives 8.
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // This branch copies the same fields as the RssBarcode branch but creates a
                // different contract type, so the receiver can still tell the two apart by type.
                return new BarcodeToScreenAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable,
                    WindowTitle = ra.WindowTitle,
                    Instructions = ra.Instructions
                };
            }

            // This plain barcode branch is reached only after the more specific barcode checks
            // above have failed.
            if (from is TALSADEX.Core.Models.Actions.BarcodeRequestedAction)
            {
                TALSADEX.Core.Models.Actions.BarcodeRequestedAction ra = (TALSADEX.Core.Models.Actions.BarcodeRequestedAction)from;
                // A decimal point is not allowed by the default integer style, so "12.0" fails to
                // parse and pid stays 0.
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // Only the fields shared by the barcode actions are copied here. A core barcode
                // subtype with no branch of its own above would land here and lose its extra
                // fields.
                return new BarcodeRequestedAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };
            }

            if (from is TALSADEX.Core.Models.Actions.ConverterRequestedAction)
            {
                TALSADEX.Core.Models.Actions.ConverterRequestedAction ra = (TALSADEX.Core.Models.Actions.ConverterRequestedAction)from;
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // The contract is kept in a local because the two stream fields are filled in
                // after the initializer. FileType is cast between the core and contract enums by
                // its underlying number, not by name, so both enums must keep the same numbering.
                // A value with no matching member passes through as an unnamed number.
                ConverterRequestedAction converterReq = new ConverterRequestedAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    ConvertedFilePath = ra.ConvertedFilePath,
                    FileType = (FileType)ra.FileType,
                    OriginalFilePath = ra.OriginalFilePath,
                    StyleFilePath = ra.StyleFilePath,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                // Stream content is converted to a byte array for the wire. A null stream leaves
                // the contract field unset rather than producing an empty array.
                if (ra.OriginalFileContent != null)
                    converterReq.OriginalFileContent = StreamExtension.ToByteArray(ra.OriginalFileContent);

                // The style content is handled independently of the original content, so one of
                // them may be set while the other stays unset.
                if (ra.StyleFileContent != null)
                    converterReq.StyleFileContent = StreamExtension.ToByteArray(ra.StyleFileContent);


                return converterReq;
            }

            // The credentials are copied as they are, with no transformation.
            if (from is TALSADEX.Core.Models.Actions.DragonRequestedAction)
            {
                TALSADEX.Core.Models.Actions.DragonRequestedAction ra = (TALSADEX.Core.Models.Actions.DragonRequestedAction)from;
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                DragonRequestedAction tr = new DragonRequestedAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    PdelFilePath = ra.PdelFilePath,
                    DragonFileSharePath = ra.DragonFileSharePath,
                    Username = ra.Username,
                    Password = ra.Password,
                    DeleteSourceOnSuccess = ra.DeleteSourceOnSuccess,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                // The PDEL content is only read into bytes when a stream is present.
                if (ra.PdelFileContent != null)
                    tr.PdelFileContent = StreamExtension.ToByteArray(ra.PdelFileContent);

                return tr;
            }

            if (from is TALSADEX.Core.Models.Actions.SaveTextReportAction)
            {
                TALSADEX.Core.Models.Actions.SaveTextReportAction ra = (TALSADEX.Core.Models.Actions.SaveTextReportAction)from;
                // Thousands separators are not accepted by the default style, so "1,000" parses as
                // 0.
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // Besides the shared fields, this action carries only the report file path.
                return new SaveTextReportAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    TextReportFilePath = ra.TextReportFilePath,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };
            }

            // Both lists are translated item by item. A null list stays null instead of becoming
            // an empty list.
            if (from is TALSADEX.Core.Models.Actions.PrismRequestedAction)
            {
                TALSADEX.Core.Models.Actions.PrismRequestedAction ra = (TALSADEX.Core.Models.Actions.PrismRequestedAction)from;
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // Behavior and PrismAction are cast by underlying number in the same way as
                // FileType, so their core and contract enums must keep matching values. The list
                // helpers are called with core lists here, which selects the overloads that
                // produce contract lists.
                return new PrismRequestedAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    OperatorUsername = ra.OperatorUsername,
                    OperatorPassword = ra.OperatorPassword,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable,
                    Behavior = (PrismBehavior)ra.Behavior,
                    PrismAction = (PrismAction)ra.PrismAction,
                    Characteristics = Prism.FromCharacteristic.ToCharacteristicList(ra.Characteristics),
                    AsBuildsItems = Prism.FromAsBuildsItem.ToAsBuildsItemList(ra.AsBuildsItems)
                };
            }

            // PrismVerifySNPNAction is tested in its own branch. It copies operator credentials,
            // serial number and part number, but no Behavior, PrismAction or lists.
            if (from is TALSADEX.Core.Models.Actions.PrismVerifySNPNAction)
            {
                TALSADEX.Core.Models.Actions.PrismVerifySNPNAction ra = (TALSADEX.Core.Models.Actions.PrismVerifySNPNAction)from;
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                return new PrismVerifySNPNAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    OperatorUsername = ra.OperatorUsername,
                    OperatorPassword = ra.OperatorPassword,
                    IsRequired = ra.IsRequired,
                    SerialNumber = ra.SerialNumber,
                    PartNumber = ra.PartNumber,
                    IsUnrecordable = ra.IsUnrecordable
                };
            }

            if (from is TALSADEX.Core.Models.Actions.EmailRequestedAction)
            {
                TALSADEX.Core.Models.Actions.EmailRequestedAction ra = (TALSADEX.Core.Models.Actions.EmailRequestedAction)from;
                int pid = 0;
                if (!string.IsNullOrEmpty(ra.ProfileId))
                    Int32.TryParse(ra.ProfileId, out pid);

                // The address, subject, body and template fields are copied unchanged, and no
                // address format is checked here.
                return new EmailRequestedAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = ra.Id,
                    ProfileId = pid,
                    Subject = ra.Subject,
                    FromAddress = ra.FromAddress,
                    FromDisplayName = ra.FromDisplayName,
                    ToAddress = ra.ToAddress,
                    MessageBody = ra.MessageBody,
                    EmailTemplateId = ra.EmailTemplateId,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };
            }

            // Uses a pattern variable instead of a separate cast. The ProfileId rule is the same
            // as in the other branches.
            if (from is TALSADEX.Core.Models.Actions.DigitalInstructionsAction action)
            {
                int profileId = 0;
                if (!string.IsNullOrEmpty(action.ProfileId))
                    Int32.TryParse(action.ProfileId, out profileId);

                // PageNumber and MinViewTimeSec are assigned directly, so their types must match
                // between the core and contract models, as with the other plain copies.
                return new DigitalInstructionsAction()
                {
                    TestSession = FromTestSession.ToTestSession(from.TestSession),
                    Id = action.Id,
                    ProfileId = profileId,
                    IsRequired = action.IsRequired,
                    WindowTitle = action.WindowTitle,
                    PageNumber = action.PageNumber,
                    MinViewTimeSec = action.MinViewTimeSec,
                    ButtonLabel = action.ButtonLabel,
                    DocumentLocation = action.DocumentLocation,
                    IsUnrecordable = action.IsUnrecordable
                };
            }
            // An unrecognised action type translates to null, the same result as a null input, so
            // callers cannot tell the two apart.
            return null;
        }

        //Convert from data contract to core model
        public static TALSADEX.Core.Models.RequestedAction ToRequestedAction(RequestedAction from)
        {
            // cannot translate a null object
            if (from == null)
            {
                // This overload has no "this" parameter, so it is not an extension method and must
                // be called as FromRequestedAction.ToRequestedAction(contract).
                return null;
            }

            // Here too the order matters: the specific barcode types must be checked before
            // BarcodeRequestedAction.
            if (from is BarcodeToFileAction)
            {
                // In this direction ProfileId is sent back as int.ToString(), so it is always
                // numeric text and never null or empty. For example 42 gives "42" and 0 gives "0",
                // so a core ProfileId of "abc" comes back from a round trip as "0".
                BarcodeToFileAction ra = (BarcodeToFileAction)from;

                // The core actions take their test session through the constructor rather than
                // through a property. A null contract session passes null to that constructor.
                var barCode = new TALSADEX.Core.Models.Actions.BarcodeToFileAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    OutputFilePath = ra.OutputFilePath,
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                return barCode;
            }

            // The branch order mirrors the other overload, with RssBarcode and
            // BarcodeToScreenAction tested ahead of BarcodeRequestedAction.
            if (from is RssBarcode)
            {
                RssBarcode ra = (RssBarcode)from;

                // Because from.TestSession is a contract session here,
                // FromTestSession.ToTestSession resolves to its core-producing overload.
                var barCode = new TALSADEX.Core.Models.Actions.RssBarcode(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable,
                    WindowTitle = ra.WindowTitle,
                    Instructions = ra.Instructions
                };

                return barCode;
            }

            if (from is BarcodeToScreenAction)
            {
                BarcodeToScreenAction ra = (BarcodeToScreenAction)from;

                var barCodeToScreen = new TALSADEX.Core.Models.Actions.BarcodeToScreenAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable,
                    WindowTitle = ra.WindowTitle,
                    Instructions = ra.Instructions
                };

                return barCodeToScreen;
            }

            if (from is BarcodeRequestedAction)
            {
                BarcodeRequestedAction ra = (BarcodeRequestedAction)from;

                // As in the other direction, this branch carries only the shared barcode fields.
                var barCode = new TALSADEX.Core.Models.Actions.BarcodeRequestedAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    DarkColor = ra.DarkColor,
                    LightColor = ra.LightColor,
                    Text = ra.Text,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                return barCode;
            }

            if (from is ConverterRequestedAction)
            {
                ConverterRequestedAction ra = (ConverterRequestedAction)from;

                // FileType is cast back by underlying number. A number from the wire that has no
                // core member becomes an unnamed core enum value rather than causing an error.
                TALSADEX.Core.Models.Actions.ConverterRequestedAction converterReq = new TALSADEX.Core.Models.Actions.ConverterRequestedAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    ConvertedFilePath = ra.ConvertedFilePath,
                    FileType = (TALSADEX.Core.Models.Actions.FileType)ra.FileType,
                    OriginalFilePath = ra.OriginalFilePath,
                    StyleFilePath = ra.StyleFilePath,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                // Each byte array is wrapped in a new MemoryStream positioned at 0, so the core
                // model can read it from the start.
                if (ra.OriginalFileContent != null)
                    converterReq.OriginalFileContent = new System.IO.MemoryStream(ra.OriginalFileContent);

                // A MemoryStream built over an existing array cannot grow past that array's
                // length. The style and original streams are created independently, each only when
                // its array is present.
                if (ra.StyleFileContent != null)
                    converterReq.StyleFileContent = new System.IO.MemoryStream(ra.StyleFileContent);

                return converterReq;
            }

            // Here SaveTextReportAction is tested before DragonRequestedAction, which is the
            // reverse of the other overload. That only changes the result if one of the two types
            // derives from the other.
            if (from is SaveTextReportAction)
            {
                SaveTextReportAction ra = (SaveTextReportAction)from;

                return new TALSADEX.Core.Models.Actions.SaveTextReportAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    TextReportFilePath = ra.TextReportFilePath,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };
            }

            if (from is DragonRequestedAction)
            {
                DragonRequestedAction ra = (DragonRequestedAction)from;

                // Username, Password and the paths are copied back exactly as they arrived on the
                // contract.
                TALSADEX.Core.Models.Actions.DragonRequestedAction tr = new TALSADEX.Core.Models.Actions.DragonRequestedAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    PdelFilePath = ra.PdelFilePath,
                    DragonFileSharePath = ra.DragonFileSharePath,
                    Username = ra.Username,
                    Password = ra.Password,
                    DeleteSourceOnSuccess = ra.DeleteSourceOnSuccess,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                // The PDEL bytes are wrapped the same way as the converter files, and a null array
                // leaves PdelFileContent unset.
                if (ra.PdelFileContent != null)
                    tr.PdelFileContent = new System.IO.MemoryStream(ra.PdelFileContent);

                return tr;
            }

            if (from is PrismRequestedAction)
            {
                PrismRequestedAction ra = (PrismRequestedAction)from;

                // The lists are passed as contract lists, which selects the overloads that produce
                // core lists. A null list stays null, and each element is translated in order,
                // with nulls kept. Behavior and PrismAction are cast back by number.
                var prismReq = new TALSADEX.Core.Models.Actions.PrismRequestedAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    OperatorUsername = ra.OperatorUsername,
                    OperatorPassword = ra.OperatorPassword,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable,
                    Behavior = (TALSADEX.Core.Models.Actions.PrismBehavior)ra.Behavior,
                    PrismAction = (TALSADEX.Core.Models.Actions.PrismAction)ra.PrismAction,
                    Characteristics = Prism.FromCharacteristic.ToCharacteristicList(ra.Characteristics),
                    AsBuildsItems = Prism.FromAsBuildsItem.ToAsBuildsItemList(ra.AsBuildsItems)
                };

                return prismReq;
            }

            if (from is PrismVerifySNPNAction)
            {
                PrismVerifySNPNAction ra = (PrismVerifySNPNAction)from;

                // Only the verification fields are copied, so this core action gets no Behavior,
                // PrismAction or lists from this branch.
                var prismReq = new TALSADEX.Core.Models.Actions.PrismVerifySNPNAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    OperatorUsername = ra.OperatorUsername,
                    OperatorPassword = ra.OperatorPassword,
                    IsRequired = ra.IsRequired,
                    SerialNumber = ra.SerialNumber,
                    PartNumber = ra.PartNumber,
                    IsUnrecordable = ra.IsUnrecordable
                };

                return prismReq;
            }

            if (from is EmailRequestedAction)
            {
                EmailRequestedAction ra = (EmailRequestedAction)from;

                var emailReq = new TALSADEX.Core.Models.Actions.EmailRequestedAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = ra.Id,
                    ProfileId = ra.ProfileId.ToString(),
                    Subject = ra.Subject,
                    FromAddress = ra.FromAddress,
                    FromDisplayName = ra.FromDisplayName,
                    ToAddress = ra.ToAddress,
                    MessageBody = ra.MessageBody,
                    EmailTemplateId = ra.EmailTemplateId,
                    IsRequired = ra.IsRequired,
                    IsUnrecordable = ra.IsUnrecordable
                };

                return emailReq;
            }

            // The pattern variable "instructions" replaces the separate cast used by the other
            // branches, and it is in scope only inside this branch.
            if (from is DigitalInstructionsAction instructions)
            {
                // ProfileId follows the same int-to-text rule as the other branches, so the core
                // DigitalInstructionsAction always receives numeric text.
                var core = new TALSADEX.Core.Models.Actions.DigitalInstructionsAction(FromTestSession.ToTestSession(from.TestSession))
                {
                    Id = instructions.Id,
                    ProfileId = instructions.ProfileId.ToString(),
                    IsRequired = instructions.IsRequired,
                    WindowTitle = instructions.WindowTitle,
                    PageNumber = instructions.PageNumber,
                    MinViewTimeSec = instructions.MinViewTimeSec,
                    ButtonLabel = instructions.ButtonLabel,
                    DocumentLocation = instructions.DocumentLocation,
                    IsUnrecordable = instructions.IsUnrecordable
                };

                return core;
            }
            // An unrecognised contract type yields null.
            return null;
        }
    }
}
