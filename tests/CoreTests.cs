// Jobs of the core: scripts a host attaches (21, 22, 24), the waypoint graph (29), GameScript (43),
// the value conversions (44) and the name rules behind job 2.
using UnityEngine;
using Xunit;

public class CoreTests
{
	[Fact]
	public void ClampAngleShiftsOneTurnThenClamps()
	{
		Assert.Equal(10f, GameScript.ClampAngle(370f, -90, 90));
	}
}
