/*
 * Hidden singleton created at start-up and kept across scenes.
 */
using Garvetra.Unity;

public class UpdateOrderManager : GarvetraBehaviourSingleton<UpdateOrderManager>
{
	void Awake()
	{
		hideInEditor();
	}
}
