/*
 * Stand-in for Unity Test Tools' UnityTest.TestResultState: the outcome of one test, as named by
 * ITestResult.ResultState.
 */
namespace UnityTest
{
	public enum TestResultState
	{
		Inconclusive,
		NotRunnable,
		Skipped,
		Ignored,
		Success,
		Failure,
		Error,
		Cancelled
	}
}
