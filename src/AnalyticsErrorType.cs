/**
 * Analytics error types enum
 **/
public enum AnalyticsErrorType
{
	/**
	 * Critical errors usually mean data can not be loaded, or that a required component can not be created.
	 */
    CRITICAL,
    
	/**
	 * Errors mean that something unexpected happened, unusual behavior or exeptions.
	 */
    ERROR,
    
	/**
	 * Warning errors mean that error handling is working normally and some minor issues that require attention were detected,
	 * for example some parameter specified as -1, or used empty string where normally there should be some value.
	 */
    WARNING,
    
	/**
	 * Info errors mean that error handling is working, some misusage of components, functions are detected.
	 * Can be applied in unit testing environment.
	 */
    INFO,
    
	/**
	 * Debug errors mean that some debug output is sent, should not be present in release.
	 */
    DEBUG
}
