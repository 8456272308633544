/*
 * Checks which fire sizes a burning fence draws. A booted battle's three fire animator controllers
 * are mapped to their sizes, so the sizes on screen can be read from the animators under the shots
 * manager. A fence that allows no size must refuse to burn and draw nothing. A fence allowing
 * Small and Big must accept twenty ignitions and show exactly those two sizes.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>scenery burns only with the fire sizes it allows, each of them in turn.</summary>
public class FireTests : World
{
    [Fact]
    public void BurningSceneryDrawsOnlyAllowedFireSizesAndNoneWhenNothingIsAllowed()
    {
        BattleScene battle = BattleScene.Booted();
        var sizes = new Dictionary<SpriteAnimatorController, Fire.Type>
        {
            [battle.Enviorment.SmallFireController] = Fire.Type.Small,
            [battle.Enviorment.MediumFireController] = Fire.Type.Medium,
            [battle.Enviorment.BigFireController] = Fire.Type.Big,
        };
        // The result is a set, so many fires of one size count once. Animators with no controller,
        // or with a controller that is not a fire, are skipped.
        HashSet<Fire.Type> Burning() => ShootsManager.instance.GetComponentsInChildren<SpriteAnimator>()
            .Where(a => a.Controller != null && sizes.ContainsKey(a.Controller)).Select(a => sizes[a.Controller]).ToHashSet();

        // The fence is built inactive so its allowed sizes and its fire count range of 1 to 3 are
        // in place before its activation hooks run.
        FenceDestroy Fence(Fire.TypeFlagged allowed)
        {
            GameObject fence = BattleScene.Inactive("Fence", typeof(SpriteRenderer), typeof(FenceDestroy));
            Set(fence.GetComponent<FenceDestroy>(), "aviableFire", allowed);
            Set(fence.GetComponent<FenceDestroy>(), "minFireCount", 1);
            Set(fence.GetComponent<FenceDestroy>(), "maxFireCount", 3);
            fence.SetActive(true);
            return fence.GetComponent<FenceDestroy>();
        }

        Assert.False(Fence(default).SetOnFire(5f));
        Assert.Empty(Burning());

        FenceDestroy fence = Fence(Fire.TypeFlagged.Small | Fire.TypeFlagged.Big);
        for (int i = 0; i < 20; i++)
            Assert.True(fence.SetOnFire(5f));
        // Medium must never appear, and both allowed sizes must turn up over the twenty ignitions.
        Assert.Equal(new HashSet<Fire.Type> { Fire.Type.Small, Fire.Type.Big }, Burning());
        Assert.Empty(Errors);
    }
}
