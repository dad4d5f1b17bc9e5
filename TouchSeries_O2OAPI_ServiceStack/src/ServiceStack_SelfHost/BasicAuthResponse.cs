/*
 * A response DTO holding only ServiceStack's ResponseStatus, so basic-auth replies use the
 * standard error shape.
 */
using ServiceStack;
using ServiceStack.Auth;
using ServiceStack.Caching;
using ServiceStack.Configuration;
using ServiceStack.FluentValidation;

namespace ServiceStack_SelfHost
{
    public class BasicAuthResponse:IHasResponseStatus
    {
        public ResponseStatus ResponseStatus { get; set; } 
    }
}
