// Stand-in for ServiceStack's results and errors: HttpError, HttpResult, ErrorResponse, the exception -> status/ResponseStatus
// mapping (DtoUtils) and the IResponse helpers (WriteToResponse, WriteErrorBody, EndRequest), MapServerPath, Map.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using ServiceStack.Text;
using ServiceStack.Web;

namespace ServiceStack
{
    /// <summary>An exception that can give its own error body (the validation stand-in's ValidationError does).</summary>
    public interface IResponseStatusConvertible
    {
        ResponseStatus ToResponseStatus();
    }

    public class ErrorResponse : IHasResponseStatus
    {
        public ResponseStatus ResponseStatus { get; set; }
    }

    public class HttpError : Exception, IHasStatusCode, IResponseStatusConvertible
    {
        public HttpError(HttpStatusCode statusCode, string errorMessage) : this((int)statusCode, statusCode.ToString(), errorMessage) { }
        public HttpError(int statusCode, string errorCode, string errorMessage) : base(errorMessage ?? errorCode)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }

        public int StatusCode { get; }
        public string ErrorCode { get; }
        public ResponseStatus ToResponseStatus() => new ResponseStatus(ErrorCode, Message) { Errors = new List<ResponseError>() };

        public static HttpError NotFound(string message) => new HttpError(HttpStatusCode.NotFound, message);
        public static HttpError BadRequest(string errorCode, string message) => new HttpError(400, errorCode, message);
    }

    /// <summary>A file answer: the host streams the file, as an attachment if asked.</summary>
    public class HttpResult
    {
        public HttpResult(FileInfo fileResponse, bool asAttachment)
        {
            FileInfo = fileResponse;
            AsAttachment = asAttachment;
        }

        [IgnoreDataMember] public FileInfo FileInfo { get; }
        public string FileName => FileInfo.FullName;
        public bool AsAttachment { get; }
    }

    public static class DtoUtils
    {
        /// <summary>IHasStatusCode gives its own status; ArgumentException 400; anything else 500.</summary>
        public static int ToStatusCode(Exception ex) => ex is IHasStatusCode s ? s.StatusCode : ex is ArgumentException ? 400 : 500;

        public static ResponseStatus ToResponseStatus(Exception ex) => ex is IResponseStatusConvertible c
            ? c.ToResponseStatus()
            : new ResponseStatus(ex.GetType().Name, ex.Message) { Errors = new List<ResponseError>() };

        /// <summary>The request's response DTO (IReturn&lt;T&gt; or {Name}Response) with ResponseStatus set, else an ErrorResponse.</summary>
        public static object CreateResponseDto(this object request, ResponseStatus responseStatus)
        {
            var reqType = request?.GetType();
            var type = reqType?.GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IReturn<>))?.GetGenericArguments()[0]
                ?? reqType?.Assembly.GetType(reqType.FullName + "Response");
            var prop = type?.GetProperty("ResponseStatus");
            if (prop == null || prop.PropertyType != typeof(ResponseStatus) || !prop.CanWrite || type.GetConstructor(Type.EmptyTypes) == null)
                return new ErrorResponse { ResponseStatus = responseStatus };
            var dto = Activator.CreateInstance(type);
            prop.SetValue(dto, responseStatus);
            return dto;
        }
    }

    public static class HttpResponseExtensions
    {
        /// <summary>Writes a service's result: HttpResult streams its file, null gives 204, anything else goes out as JSON.</summary>
        public static Task<bool> WriteToResponse(this IResponse res, IRequest req, object result)
        {
            if (res.IsClosed) return Task.FromResult(false);
            res.Dto = result;
            if (result is HttpResult file)
            {
                res.ContentType = MimeTypes.GetMimeType(file.FileInfo.Name);
                if (file.AsAttachment) res.AddHeader(HttpHeaders.ContentDisposition, $"attachment; filename=\"{file.FileInfo.Name}\"");
                using (var fs = new FileStream(file.FileInfo.FullName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    fs.CopyTo(res.OutputStream);
            }
            else if (result == null)
            {
                if (res.StatusCode == 200) res.StatusCode = 204;
            }
            else
            {
                res.ContentType = MimeTypes.Json + "; charset=utf-8";
                res.Write(JsonSerializer.SerializeToString(result, result.GetType()));
            }
            return Task.FromResult(true);
        }

        /// <summary>Sets the exception's status and writes its error body for the current request.</summary>
        public static Task WriteErrorBody(this IResponse res, Exception ex)
        {
            if (res.IsClosed) return Task.CompletedTask;
            res.StatusCode = DtoUtils.ToStatusCode(ex);
            var req = (res as Host.ListenerResponse)?.Request;
            return res.WriteToResponse(req, DtoUtils.CreateResponseDto(req?.Dto, DtoUtils.ToResponseStatus(ex)));
        }

        public static void EndRequest(this IResponse res, bool skipHeaders = false) => res.End();
    }

    public static class FileExtensions
    {
        /// <summary>"~/a/b" -> a path under the exe's folder (HostConfig.WebHostPhysicalPath).</summary>
        public static string MapServerPath(this string relativePath) =>
            Path.Combine(HostContext.Config.WebHostPhysicalPath, relativePath.TrimStart('~').TrimStart('/', '\\'));
    }

    public static class EnumerableExtensions
    {
        public static List<To> Map<To, From>(this IEnumerable<From> items, Func<From, To> converter) => items.Select(converter).ToList();
    }
}
