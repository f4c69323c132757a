/*
 * Collects the outcome of parsing a request into domain values and converts failures into a
 * validation-problem response keyed by error code.
 */
using Microsoft.AspNetCore.Http.HttpResults;

namespace DeviceManagerServer.Controllers;

public class ParseResult
{
    /// <summary>
    /// Shared success instance; it carries no errors.
    /// </summary>
    public static readonly ParseResult Success = new() { Succeeded = true };

    public bool Succeeded { get; private init; }

    /// <summary>
    /// Called with no errors, this still yields a failed result whose validation problem is empty.
    /// </summary>
    public static ParseResult Fail(params ParseError[] parseErrors)
    {
        var parseResult = new ParseResult
        {
            Succeeded = false
        };
        parseResult.ParseErrors.AddRange(parseErrors);
        return parseResult;
    }

    public ValidationProblem ToValidationProblem()
    {
        // Descriptions are grouped per code in input order, growing each array by one: errors
        // (Port, a) and (Port, b) give Port → [a, b].
        Dictionary<string, string[]> errors = new(1);
        foreach (var error in ParseErrors)
        {
            if (errors.TryGetValue(error.Code, out var existingErrors))
            {
                var newErrors = new string[existingErrors.Length + 1];
                Array.Copy(existingErrors, newErrors, existingErrors.Length);
                newErrors[existingErrors.Length] = error.Description;
                errors[error.Code] = newErrors;
            }
            else
            {
                errors[error.Code] = [error.Description];
            }
        }

        return TypedResults.ValidationProblem(errors);
    }

    public List<ParseError> ParseErrors { get; } = [];
}

public class ParseError
{
    public required string Code { get; init; }

    public required string Description { get; init; }
}
