/*
 * Each Create method returns a RestSharp request whose resource is relative,
 * "version/endpoint/root/path", so the executing RestClient supplies the host; the authorize
 * request is the one exception and carries an absolute address on the web host. Paths in the
 * address go through EncodePath with escaping, while fileops paths go as unescaped parameters.
 * Upload requests run the caller's writer at build time and hold its output as the body. Chunked
 * upload is three kinds of call in order: CreateChunkedUploadRequest for the first piece,
 * CreateAppendChunkedUploadRequest for each later one, then CreateCommitChunkedUploadRequest to
 * give the file its path.
 */
using System;
using System.IO;
using System.Linq;
using RestSharp;
using Ixtelin.CloudDrive.Dropbox.Models;
using Ixtelin.CloudDrive.Properties;
using OAuth2AuthorizationFlow = Ixtelin.CloudDrive.OneDrive.Helpers.OAuth20TokenFlows;

namespace Ixtelin.CloudDrive.Dropbox.Helpers
{
    /// <summary>
    /// Builds the requests of the Dropbox REST API (version given at construction): account, metadata,
    /// files, fileops, files_put and chunked upload. Paths may use '\' or '/'; they are sent as
    /// '/'-separated, escaped segments after the root.
    /// </summary>
    public class RequestHelper
    {
        /// <summary>
        /// Prefix of every relative resource; with "1" here, CreateAccountInfoRequest asks for
        /// "1/account/info".
        /// </summary>
        private readonly string _version;

        public RequestHelper(string version)
        {
            _version = version;
        }

        public RestRequest CreateAccountInfoRequest()
        {
            return new RestRequest(_version + "/account/info", Method.GET);
        }

        public RestRequest CreateMetadataRequest(string path, string root, bool list)
        {
            // The root goes straight after "/metadata/" and EncodePath adds the leading '/', so
            // path "a\b c" under root "dropbox" gives "metadata/dropbox/a/b%20c"; an empty path
            // names the root itself.
            var request = new RestRequest(_version + "/metadata/" + root + EncodePath(path), Method.GET);
            request.AddQueryParameter("list", list ? "true" : "false");
            return request;
        }

        public RestRequest CreateGetFileRequest(string path, string root)
        {
            return new RestRequest(_version + "/files/" + root + EncodePath(path), Method.GET);
        }

        /// <summary>
        /// Range request: bytes from startByte up to (not including) endByte.
        /// </summary>
        public RestRequest CreateGetFileRequest(string path, string root, long startByte, long endByte, string rev)
        {
            var request = CreateGetFileRequest(path, root);
            // The Range header's end is inclusive, hence endByte - 1: startByte 0 and endByte 100
            // ask for "bytes=0-99", the first 100 bytes.
            request.AddHeader("Range", string.Format("bytes={0}-{1}", startByte, endByte - 1));
            if (!string.IsNullOrEmpty(rev))
            {
                // Without a rev no such parameter is sent.
                request.AddQueryParameter("rev", rev);
            }
            return request;
        }

        public RestRequest CreateMoveFileRequest(string fromPath, string toPath, string root)
        {
            var request = new RestRequest(_version + "/fileops/move", Method.POST);
            // fileops calls take the root and both paths as request parameters rather than in the
            // address, so EncodePath runs with escape false and leaves the encoding of the values
            // to RestSharp.
            request.AddParameter("root", root);
            request.AddParameter("from_path", EncodePath(fromPath, false));
            request.AddParameter("to_path", EncodePath(toPath, false));
            return request;
        }

        public RestRequest CreateDeleteFileRequest(string path, string root)
        {
            var request = new RestRequest(_version + "/fileops/delete", Method.POST);
            request.AddParameter("root", root);
            request.AddParameter("path", EncodePath(path, false));
            return request;
        }

        public RestRequest CreateUploadFilePutRequest(string path, Action<Stream> writer, long length, string root, bool overwrite, string parentRevision)
        {
            // Unlike the fileops calls, the path is part of the address here and is escaped
            // segment by segment; overwrite is always sent, as "true" or "false".
            var request = new RestRequest(_version + "/files_put/" + root + EncodePath(path), Method.PUT);
            request.AddQueryParameter("overwrite", overwrite ? "true" : "false");
            if (!string.IsNullOrEmpty(parentRevision))
            {
                request.AddQueryParameter("parent_rev", parentRevision);
            }
            AddBody(request, writer, length);
            return request;
        }

        public RestRequest CreateChunkedUploadRequest(Action<Stream> writer, long length)
        {
            // With no upload_id this request opens a new chunked upload; the append form adds the
            // id and offset to the same request.
            var request = new RestRequest(_version + "/chunked_upload", Method.PUT);
            AddBody(request, writer, length);
            return request;
        }

        public RestRequest CreateAppendChunkedUploadRequest(ChunkedUpload upload, Action<Stream> writer, long length)
        {
            var request = CreateChunkedUploadRequest(writer, length);
            request.AddQueryParameter("upload_id", upload.Upload_Id);
            // The offset has to be the byte count the server already holds for this upload, as
            // kept in the ChunkedUpload passed in.
            request.AddQueryParameter("offset", upload.Offset.ToString());
            return request;
        }

        public RestRequest CreateCommitChunkedUploadRequest(ChunkedUpload upload, string path, string root, bool overwrite, string parentRevision)
        {
            // The commit sends no body: it names the upload by its id and gives the file its
            // escaped path under the root.
            var request = new RestRequest(_version + "/commit_chunked_upload/" + root + EncodePath(path), Method.POST);
            request.AddParameter("upload_id", upload.Upload_Id);
            request.AddParameter("overwrite", overwrite ? "true" : "false");
            if (!string.IsNullOrEmpty(parentRevision))
            {
                request.AddParameter("parent_rev", parentRevision);
            }
            return request;
        }

        /// <summary>
        /// The authorize page (on the web host) that the login window opens.
        /// </summary>
        public RestRequest BuildOAuth2AuthorizeUrl(OAuth2AuthorizationFlow flow, string appKey, string redirectUri, string state)
        {
            // TrimEnd('/') followed by "/" leaves exactly one slash whether or not the configured
            // web address ends with one.
            var request = new RestRequest(Settings.Default.DropboxWebBaseUrl.TrimEnd('/') + "/" + _version + "/oauth2/authorize", Method.GET);
            // OAuth2AuthorizationFlow.Token asks for "token", where the result comes back in the
            // redirect's fragment (read by AuthorizeInfo); any other flow value asks for "code".
            request.AddQueryParameter("response_type", flow == OAuth2AuthorizationFlow.Token ? "token" : "code");
            request.AddQueryParameter("client_id", appKey);
            if (!string.IsNullOrEmpty(redirectUri))
            {
                request.AddQueryParameter("redirect_uri", redirectUri);
            }
            if (!string.IsNullOrEmpty(state))
            {
                request.AddQueryParameter("state", state);
            }
            return request;
        }

        /// <summary>
        /// "\Savegames\Game/Game.xml" becomes "/Savegames/Game/Game.xml" (each segment escaped for a URL); the root is "".
        /// </summary>
        private static string EncodePath(string path, bool escape = true)
        {
            // Splitting on both separators with RemoveEmptyEntries drops doubled, leading and
            // trailing separators: "a//b/" gives "/a/b", and null or "" gives "", so the request
            // addresses the root alone.
            var segments = (path ?? string.Empty).Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries);
            // With escape false the segments keep spaces and other characters as they are, for the
            // fileops parameters.
            return string.Concat(segments.Select(s => "/" + (escape ? Uri.EscapeDataString(s) : s)));
        }

        /// <summary>
        /// The body is what the writer puts out (the client's upload loop, which reports progress and
        /// stops on cancel), sent as raw bytes.
        /// </summary>
        private static void AddBody(RestRequest request, Action<Stream> writer, long length)
        {
            // Negative lengths are clamped to 0 for the initial capacity; the capacity is only a
            // starting size, and the stream grows if the writer puts out more.
            using (var stream = new MemoryStream((int)Math.Max(length, 0)))
            {
                // The writer runs here, synchronously, before the request is returned, so the
                // whole body is produced (and any progress reported) while the request is being
                // built, not while it is sent.
                writer(stream);
                // ToArray copies the written bytes out, so disposing the stream at the end of the
                // using block leaves the request body intact.
                request.AddParameter("application/octet-stream", stream.ToArray(), ParameterType.RequestBody);
            }
        }
    }
}
