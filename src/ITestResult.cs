/*
 * Read-only view of one test's outcome: result state, message, logs, stack trace, duration,
 * identity, and execution, success and ignore flags.
 */
using UnityEngine;
using UnityTest;

/// <summary>
/// Interface for test result
/// </summary>
public interface ITestResult
{
    TestResultState ResultState { get; }

    string Message { get; }

    string Logs { get; }

    bool Executed { get; }

    string Name { get; }

    string FullName { get; }

    string Id { get; }

    bool IsSuccess { get; }

    double Duration { get; }

    string StackTrace { get; }

    bool IsIgnored { get; }
}
