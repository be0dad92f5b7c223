// Stand-in for the outside library ErrorHandler (error payloads shared by server and client), which no registry serves.
namespace ErrorHandler.Abstractions;

public record ErrorData(string Message, bool IsHandled);

public class ErrorDataException(ErrorData errorData) : Exception(errorData.Message)
{
    public ErrorData ErrorData { get; } = errorData;
}
