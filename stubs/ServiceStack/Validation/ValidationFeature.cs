// Stand-in for ServiceStack.Validation: RegisterValidators, ValidationFeature (runs the request DTO's validator before
// its service) and ValidationError, the 400 that ValidationResult.ToException() makes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Funq;
using ServiceStack.FluentValidation;
using ServiceStack.FluentValidation.Results;
using ServiceStack.Validation;
using FV = FluentValidation;

namespace ServiceStack.Validation
{
    /// <summary>Request DTO type -> its validator type, kept in the container.</summary>
    internal class ValidatorTypes : Dictionary<Type, Type> { }

    public static class ValidationExtensions
    {
        /// <summary>Registers each AbstractValidator&lt;T&gt; in the assemblies as T's validator; registering again replaces it.</summary>
        public static void RegisterValidators(this Container container, params Assembly[] assemblies)
        {
            var map = container.TryResolve<ValidatorTypes>();
            if (map == null) container.Register(map = new ValidatorTypes());
            foreach (var type in assemblies.SelectMany(a => a.GetTypes()).Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition))
                for (var b = type.BaseType; b != null; b = b.BaseType)
                    if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(AbstractValidator<>))
                        map[b.GetGenericArguments()[0]] = type;
        }
    }

    public class ValidationFeature : IPlugin
    {
        /// <summary>Adds a request filter that builds the DTO's validator, fills its properties from the container and
        /// throws ValidationError (400) when it fails.</summary>
        public void Register(IAppHost appHost)
        {
            appHost.GlobalRequestFilters.Add((req, res, dto) =>
            {
                var container = appHost.GetContainer();
                var map = container.TryResolve<ValidatorTypes>();
                if (dto == null || map == null || !map.TryGetValue(dto.GetType(), out var type)) return;
                var validator = Activator.CreateInstance(type);
                container.AutoWire(validator);
                var result = ((IValidator)validator).Validate(dto);
                if (!result.IsValid) throw result.ToException();
            });
        }
    }

    public class ValidationError : ArgumentException, IHasStatusCode, IResponseStatusConvertible
    {
        readonly List<FV.Results.ValidationFailure> failures;

        public ValidationError(ValidationResult result) : base(result.Errors[0].ErrorMessage) { failures = result.Errors; }

        public int StatusCode => 400;

        /// <summary>ErrorCode and Message of the first failure, and every failure in Errors.</summary>
        public ResponseStatus ToResponseStatus() => new ResponseStatus(Code(failures[0]), failures[0].ErrorMessage)
        {
            Errors = failures.Select(f => new ResponseError { ErrorCode = Code(f), FieldName = f.PropertyName, Message = f.ErrorMessage }).ToList(),
        };

        // FluentValidation names its built-in checks "NotEmptyValidator" etc.; the code is the name without the suffix.
        static string Code(FV.Results.ValidationFailure f) =>
            f.ErrorCode != null && f.ErrorCode.EndsWith("Validator") ? f.ErrorCode.Substring(0, f.ErrorCode.Length - 9) : f.ErrorCode;
    }
}

namespace ServiceStack
{
    public static class ValidationResultExtensions
    {
        public static ValidationError ToException(this ValidationResult result) => result.IsValid ? null : new ValidationError(result);
    }
}
