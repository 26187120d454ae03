using System.IO;

namespace TALSADEX.Core.Models.Actions
{
    /// <summary>
    /// Uploads a PDEL file, given either as a local path or as content relayed through a file
    /// share.
    /// </summary>
    public class DragonRequestedAction : RequestedAction
    {
        public DragonRequestedAction(TestSession testSession) : base(testSession)
        {
        }

        public DragonRequestedAction()
        {
        }


        /// <summary>
        ///  Path of PDEL file to be used or created.
        /// </summary>
        public string PdelFilePath { get; set; }

        /// <summary>
        /// Content of PDEL file to be used.  Must include a file path in name!
        /// </summary>
        public Stream PdelFileContent { get; set; }

        /// <summary>
        /// FileShare information for when an API server acts on behalf of a client/device (such as TRS)
        /// </summary>
        public string DragonFileSharePath { get; set; }

        /// <summary>
        /// Indicates if we should delete the source file on a successful upload.  This setting is mainly
        /// for when an API server is acting on behalf of a client.  If the file is local, leave set to false.
        /// </summary>
        public bool DeleteSourceOnSuccess { get; set; }

        /// <summary>
        /// Required if User is set as a Dragon Data Source type and want to use the credentials 
        /// of the user that is logged into the machine hosting the API
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Required if User is set as a Dragon Data Source type and want to use the credentials 
        /// of the user that is logged into the machine hosting the API
        /// </summary>
        public string Password { get; set; }
        
    }
}
