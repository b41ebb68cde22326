/*
 * Extends HttpRequestException with an HttpCode property that holds the HTTP status. The one- and
 * two-argument constructors pass null for the missing message and inner exception to the
 * three-argument one, which sets HttpCode.
 */
using System.Net;

namespace Obverio.App.Banca.Models.Services.RequestProvider
{
	public class HttpRequestExceptionEx: HttpRequestException
    {
        public HttpStatusCode HttpCode { get; }

        public HttpRequestExceptionEx(HttpStatusCode code)
            : this(code, null, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message)
            : this(code, message, null)
        {
        }

        public HttpRequestExceptionEx(HttpStatusCode code, string message, Exception inner)
            : base(message, inner)
        {
            HttpCode = code;
        }
    }

    
}
