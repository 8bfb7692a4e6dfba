/// <summary>
/// Movement and interruption states; Max, value nine, counts the states before it.
/// </summary>
public enum MoveState
{
		Idle,			//0
		Run,			//1
		JumpUp,			//2
		JumpAgain,		//3
		JumpDown,		//4
		SpeedUp,		//5
		Jet,			//6

		Discontinue,	//7
		Attacked,		//8

		Max,
}
