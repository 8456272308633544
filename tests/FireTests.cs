using System.Collections.Generic;
using Xunit;

/// <summary>scenery burns only with the fire sizes it allows, each of them in turn.</summary>
public class FireTests : World
{
    [Fact]
    public void BurningSceneryDrawsOnlyAllowedFireSizesAndNoneWhenNothingIsAllowed()
    {
        Assert.True(Fire.TypeFlaggedIsEmpty(default(Fire.TypeFlagged)));
        Assert.False(Fire.TypeFlaggedIsEmpty(Fire.TypeFlagged.Big));
        Assert.Equal(Fire.Type.Medium, Fire.TypeFlaggedToRandomType(Fire.TypeFlagged.Medium));

        var drawn = new HashSet<Fire.Type>();
        for (int i = 0; i < 200; i++)
            drawn.Add(Fire.TypeFlaggedToRandomType(Fire.TypeFlagged.Small | Fire.TypeFlagged.Big));
        Assert.Equal(new HashSet<Fire.Type> { Fire.Type.Small, Fire.Type.Big }, drawn);
    }
}
