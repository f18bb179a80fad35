using System.Collections.Generic;

/**
 * Analytics system interface
 **/
public interface IAnalyticsAdapter
{
	/**
	 * Register an analytics event
	 * @param name Event name
	 * @return None
	 */
	void Event(string name);

	/**
	 * Register an analytics event
	 * @param name Event name
	 * @param parameters Event parameters
	 * @return None
	 */
    void Event(string name, Dictionary<string, object> parameters);

	/**
	 * Register an analytics event referring to a product purchase
	 * @param productId SKU or product ID as defined in the server
	 * @param currency What currency was used to buy the product (ex. USD)
	 * @param price How much the product has cost (ex. 2.99)
	 * @return None
	 */
    void Purchase(string productId, string currency, float price);
    
	/**
	 * Register an analytics event referring to an error detection.
	 * @see AnalyticsErrorType
	 * @param errorType Type of the error.
	 * @param errorMessage Error message text.
	 * @return None
	 */
    void Error(AnalyticsErrorType errorType, string errorMessage);
}
