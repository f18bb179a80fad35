/// <summary>
/// Update and LateUpdate phase priorities; paired slots like PRE1 and PRE2 differ by one.
/// </summary>
public enum UpdateOrder
{
	UPDATE_INPUT = 100,
	UPDATE_PRE1 = 500,
	UPDATE_PRE2 = 501,
	UPDATE = 1000,
	UPDATE_POST1 = 1500,
	UPDATE_POST2 = 1501,
	LATEUPDATE_PRE1 = 2500,
	LATEUPDATE_PRE2 = 2501,
	LATEUPDATE = 3000,
	LATEUPDATE_POST1 = 3500,
	LATEUPDATE_POST2 = 3501
}
