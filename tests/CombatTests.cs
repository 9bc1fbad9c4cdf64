/*
 * Tests of weapons, damage and the race world. Most start a race with a fixed weapon for the
 * player, a computer car set with zero aim ability, and the two cars placed in a straight line.
 * They fire by holding a touch on the shoot button until ammo drops. Where physics contact cannot
 * be relied on, they deliver trigger and collision messages directly. They check life lost, speed,
 * cooldown, respawn and invincibility, payouts, breakable props, bought consumables and the item
 * box. Assertions on destroyed objects are made a frame later.
 */
using System;
using UnityEngine;
using Xunit;

public class CombatTests
{
    // A race with the player's car carrying the given weapon (the fixed-weapon rule) and a
    // computer car that does not shoot, placed in front of the player.
    private static GameObject[] Duel(int weapon, float distance, Action bought = null)
    {
        // The weapon index and the optional purchase callback pass through to the race setup along
        // with the fixed-weapon rule.
        RaceControl race = RaceTests.StartRace(2, new DriverProfile { aimAbility = 0f }, SpecialRule.FixedWeapon, weapon, bought);
        GameObject player = race.GetPlayerCar(), target = race.cars[1];
        // The player sits at x 50 and the target `distance` further along the same line at the
        // same height.
        player.transform.position = new Vector3(50f, 1f, 0f);
        target.transform.position = new Vector3(50f + distance, 1f, 0f);
        // Two frames let the new positions settle before anything is fired.
        HostLoop.RunFrames(2);
        return new GameObject[] { player, target };
    }

    private static WeaponFire Weapon(GameObject car)
    {
        // The weapon in use is the one selected on the car's Weapon child.
        return car.transform.Find("Weapon").GetComponent<CarUseOne>().GetSelected().GetComponent<WeaponFire>();
    }

    private static void Shoot(WeaponFire weapon)
    {
        // Holds the finger until ammo falls below its starting count, failing after ten frames,
        // then lifts it so later frames do not keep firing.
        int ammo = weapon.GetCurrentAmmo();
        Input.SetTouches(RaceTests.Finger("ShootButton"));
        Assert.True(HostLoop.RunUntil(() => weapon.GetCurrentAmmo() < ammo, 10));
        Input.SetTouches();
    }

    [Fact]
    public void TheGunShootsWhatAutoAimPicksWithItsAmmoAndCooldownAndTheHitTakesLifeAndSpeed()
    {
        World.Fresh();
        GameObject[] duel = Duel(0, 10f);
        WeaponFire gun = Weapon(duel[0]);
        Destructible target = duel[1].GetComponent<Destructible>();
        int life = target.currentLife;
        // The target is given a speed of 10 so the hit's slowdown can be measured.
        duel[1].rigidbody.velocity = new Vector3(10f, 0f, 0f);

        Input.SetTouches(RaceTests.Finger("ShootButton"));
        // The finger stays down for the whole test; the first shot takes the gun from 20 to 19
        // rounds.
        Assert.True(HostLoop.RunUntil(() => gun.GetCurrentAmmo() == 19, 10));
        Assert.Same(duel[1].transform, gun.GetComponent<AutoAim>().currentTarget);
        Assert.Equal(life - gun.GetComponent<FireSpread>().damage, target.currentLife);
        // Worked: the hit cuts the speed of 10 to 9.5.
        Assert.Equal(9.5f, duel[1].rigidbody.velocity.x, 3);
        HostLoop.RunFrames(10);
        // Ten frames later the held finger has not fired again, so the cooldown is longer than
        // that, but a second shot follows within twenty frames.
        Assert.Equal(19, gun.GetCurrentAmmo());
        HostLoop.RunFrames(10);
        Assert.Equal(18, gun.GetCurrentAmmo());
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheFlameBurnsWhatIsInItsBoxAndLeavesTheSpikesThatSlowAndBreakUnderACar()
    {
        World.Fresh();
        GameObject[] duel = Duel(1, 6f);
        FlameHelper flame = duel[0].GetComponentInChildren<FlameHelper>();
        Destructible target = duel[1].GetComponent<Destructible>();
        int life = target.currentLife;

        Shoot(Weapon(duel[0]));
        // While firing, the flame's box collider is enabled, and the target is fed into it as a
        // trigger entry.
        Assert.True(flame.GetComponent<BoxCollider>().enabled);
        flame.SendMessage("OnTriggerEnter", duel[1].GetComponent<BoxCollider>());
        Assert.Equal(life - Weapon(duel[0]).GetComponent<FireSpread>().damage, target.currentLife);

        GameObject spikes = GameObject.Find("Spikes");
        // The flame touching the spikes does not break them; only the car's collision below
        // removes their collider.
        spikes.SendMessage("OnCollisionEnter", new Collision(flame.GetComponent<BoxCollider>()));
        duel[0].rigidbody.velocity = new Vector3(10f, 0f, 0f);
        spikes.SendMessage("OnTriggerEnter", duel[0].GetComponent<BoxCollider>());
        // Entering the spikes as a trigger cuts the car's speed below 10.
        Assert.True(duel[0].rigidbody.velocity.x < 10f);
        HostLoop.Frame();
        Assert.NotNull(spikes.GetComponent<BoxCollider>());
        spikes.SendMessage("OnCollisionEnter", new Collision(duel[0].GetComponent<BoxCollider>()));
        HostLoop.Frame();
        // The collider's removal is checked a frame later, because a destroyed component is gone
        // only after the frame ends.
        Assert.Null(spikes.GetComponent<BoxCollider>());
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheHarpoonHooksPullsAndHitsTheCarInFront()
    {
        World.Fresh();
        GameObject[] duel = Duel(2, 10f);
        WeaponFire harpoon = Weapon(duel[0]);
        Destructible target = duel[1].GetComponent<Destructible>();
        int life = target.currentLife;

        Shoot(harpoon);
        Assert.True(HostLoop.RunUntil(() => target.currentLife < life, 120));
        Assert.Equal(life - harpoon.GetComponent<FireSpread>().damage, target.currentLife);
        // The target started at x 60; the pull has drawn it to below 57.
        Assert.True(duel[1].transform.position.x < 57f);
        Assert.True(harpoon.GetComponent<HarpoonEffects>().bumper.isPlaying);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheHomingMissileFollowsTheCarAndExplodes()
    {
        World.Fresh();
        GameObject[] duel = Duel(3, 10f);
        Destructible target = duel[1].GetComponent<Destructible>();
        int life = target.currentLife;

        Shoot(Weapon(duel[0]));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(HomingMissile)));
        // Raising the target four units off the firing line means the missile has to turn toward
        // it to hit.
        duel[1].transform.position += new Vector3(0f, 4f, 0f);
        Assert.True(HostLoop.RunUntil(() => target.currentLife < life, 120));
        Assert.Equal(life - Weapon(duel[0]).GetComponent<FireSpread>().damage, target.currentLife);
        HostLoop.Frame();
        // The missile is gone after the hit, and an explosion has been spawned.
        Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(HomingMissile)));
        Assert.NotNull(GameObject.Find("Explosion(Clone)"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheBoughtMissileHitsAndTakesLife()
    {
        World.Fresh();
        // One bought missile replaces the fixed gun with the special weapon, whose hit takes 30
        // life.
        GameObject[] duel = Duel(0, 10f, () => ValteRixPlayerPrefs.SetInt("ConsumableMissiles", 1));
        WeaponFire missile = Weapon(duel[0]);
        Destructible target = duel[1].GetComponent<Destructible>();
        int life = target.currentLife;

        Assert.True(missile.specialWeapon);
        Shoot(missile);
        Assert.True(HostLoop.RunUntil(() => target.currentLife < life, 120));
        Assert.Equal(life - 30, target.currentLife);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheEmpChargesHitsWhatIsInItsBlastAndMakesTheWeaponReady()
    {
        World.Fresh();
        // At four units the target lies inside the blast, which is delivered to it as a trigger
        // entry.
        GameObject[] duel = Duel(4, 4f);
        WeaponFire emp = Weapon(duel[0]);
        EmpExplosionHelper blast = duel[0].GetComponentInChildren<EmpExplosionHelper>();
        Destructible target = duel[1].GetComponent<Destructible>();
        int life = target.currentLife;

        Shoot(emp);
        Assert.True(HostLoop.RunUntil(() => blast.GetComponent<SphereCollider>().enabled, 120));
        blast.SendMessage("OnTriggerEnter", duel[1].GetComponent<BoxCollider>());
        Assert.Equal(life - emp.GetComponent<FireSpread>().damage, target.currentLife);
        Assert.True(emp.IsInCooldown());
        // The weapon leaves cooldown within 60 frames, and by then the blast collider is off
        // again.
        Assert.True(HostLoop.RunUntil(() => !emp.IsInCooldown(), 60));
        Assert.False(blast.GetComponent<SphereCollider>().enabled);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void ADeathCreditsTheKillerExplodesAndRespawnsAtTheCheckpointWithItsLifeBack()
    {
        World.Fresh();
        // Without a fixed-weapon rule, the cars carry their normal weapons.
        RaceControl race = RaceTests.StartRace(2, new DriverProfile { aimAbility = 0f });
        GameObject player = race.GetPlayerCar(), enemy = race.cars[1];
        player.transform.position = new Vector3(145f, 1f, 0f);
        enemy.transform.position = GameObject.Find("CheckPoint").transform.position;
        HostLoop.RunFrames(2);
        Destructible life = enemy.GetComponent<Destructible>();

        // The third argument is the killer's index, which credits the player with the kill and
        // queues one of the kill messages.
        life.ChangeLife(-1000, true, player.GetComponent<CarControlNoTorque>().index);
        Assert.Equal(1, player.GetComponent<CarStatsInRace>().killCount);
        Assert.Contains(race.messages.messagesQueue, m => Array.IndexOf(race.messages.killPrefabs, m) >= 0);
        // The enemy died at the checkpoint and is moved at once to (140, 5, 0).
        Assert.Equal(new Vector3(140f, 5f, 0f), enemy.transform.position);
        Assert.Equal(-40f, GameObject.Find("CarExplosion(Clone)").transform.position.z);
        HostLoop.Frame();
        // A frame after respawning the car is invincible, so a 10-point hit leaves its life full.
        Assert.True(life.invincible);
        life.ChangeLife(-10, true, player.GetComponent<CarControlNoTorque>().index);
        Assert.Equal(life.maxLife, life.currentLife);

        // Once the Respawner object is gone, invincibility ends and the same hit takes 10 life.
        Assert.True(HostLoop.RunUntil(() => GameObject.Find("Respawner") == null, 240));
        Assert.False(life.invincible);
        life.ChangeLife(-10, true, player.GetComponent<CarControlNoTorque>().index);
        Assert.Equal(life.maxLife - 10, life.currentLife);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void ThePlayersDeathHoldsTheCameraAtItsSize()
    {
        World.Fresh();
        GameObject player = RaceTests.StartRace(2, new DriverProfile { aimAbility = 0f }).GetPlayerCar();
        float size = Camera.main.orthographicSize;
        // An index of -1 names no killer.
        player.GetComponent<Destructible>().ChangeLife(-1000, true, -1);
        HostLoop.Frame();
        // The camera's size is unchanged a frame after the player's death.
        Assert.Equal(size, Camera.main.orthographicSize, 3);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void ADestroyedMoneyCarIsGoneAndPaysAtTheResults()
    {
        World.Fresh();
        RaceControl race = RaceTests.StartRace(2, new DriverProfile { aimAbility = 0f }, SpecialRule.BonusTrack);
        GameObject player = race.GetPlayerCar(), moneyCar = race.cars[1];
        // The pay is read from a table by the car's destructible type: 1000, 500 or 1500, with
        // type 0 paying nothing. The not-equal check rules that case out.
        int pay = new int[] { 0, 1000, 500, 1500 }[(int)moneyCar.GetComponent<Destructible>().type];
        Assert.NotEqual(0, pay);

        moneyCar.GetComponent<Destructible>().ChangeLife(-1000, true, player.GetComponent<CarControlNoTorque>().index);
        HostLoop.RunFrames(2);
        // `== null` uses Unity's overloaded equality, so the destroyed car compares null.
        Assert.True(race.cars[1] == null);
        Assert.Equal("$" + pay, GameObject.Find("Money").GetComponent<SpriteText>().Text);
        RaceTests.CrossFinish(player);
        Assert.True(HostLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType(typeof(ResultScreen)) != null, 600));
        HostLoop.Frame();
        // The saved money is the race's own 2000 plus the money car's pay, so a type 1 car gives
        // 3000.
        Assert.Equal(2000 + pay, ValteRixPlayerPrefs.GetInt("Money"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void AShotBreaksTheBarrelAndTheBridge()
    {
        World.Fresh();
        // Weapon 5 is fired at the barrel from x 110 and at the bridge from x 185.
        RaceControl race = RaceTests.StartRace(2, new DriverProfile { aimAbility = 0f }, SpecialRule.FixedWeapon, 5);
        GameObject player = race.GetPlayerCar();
        GameObject barrel = GameObject.Find("Barrel");
        player.transform.position = new Vector3(110f, 1f, 0f);
        HostLoop.RunFrames(2);
        Shoot(Weapon(player));
        // The broken barrel drops its collider, shows its top and hides the whole model, then is
        // destroyed within 400 frames.
        Assert.False(barrel.collider.enabled);
        Assert.True(barrel.transform.Find("top").renderer.enabled);
        Assert.False(barrel.transform.Find("whole").renderer.enabled);
        Assert.True(HostLoop.RunUntil(() => barrel == null, 400));

        GameObject bridge = GameObject.Find("Bridge");
        player.transform.position = new Vector3(185f, 1f, 0f);
        HostLoop.RunFrames(2);
        Shoot(Weapon(player));
        Assert.False(bridge.collider.enabled);
        Assert.True(bridge.transform.Find("LeftBridge/Look0").renderer.enabled);
        Assert.False(bridge.transform.Find("RightBridge/Look3").renderer.enabled);
        Assert.NotNull(GameObject.Find("BridgeExplosion(Clone)"));
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheShieldTheMissilesAndTheBoostBoughtAreUsedInTheNextRace()
    {
        World.Fresh();
        // One of each consumable is bought before the race loads.
        RaceControl race = RaceTests.StartRace(2, new DriverProfile(), bought: () =>
        {
            foreach (ConsumableType type in new[] { ConsumableType.Shield, ConsumableType.Missiles, ConsumableType.Boost })
            {
                ValteRixPlayerPrefs.SetInt("Consumable" + type, 1);
            }
        });
        GameObject player = race.GetPlayerCar();
        // All three counts are zero once the race has started, so they are spent on it.
        Assert.Equal(0, ValteRixPlayerPrefs.GetInt("ConsumableShield") + ValteRixPlayerPrefs.GetInt("ConsumableMissiles") + ValteRixPlayerPrefs.GetInt("ConsumableBoost"));
        // The shield shows life at 400%, and the missiles give 5 rounds on the special weapon.
        Assert.Equal("400%", GameObject.Find("Life").GetComponent<SpriteText>().Text);
        Assert.NotNull(player.GetComponentInChildren<CarShieldCheck>());
        Assert.Equal("5", GameObject.Find("Ammo").GetComponent<SpriteText>().Text);
        Assert.True(Weapon(player).specialWeapon);
        ParticleAnimator boost = player.transform.Find("Particles/Boost").GetComponent<ParticleAnimator>();
        // The boost uses the special nitro colours at first and goes back to the normal ones
        // within 250 frames; both checks compare references.
        Assert.Same(GlobalVars.specialNitroColorMain, boost.colorAnimation);
        HostLoop.RunFrames(250);
        Assert.Same(GlobalVars.nitroColorMain, boost.colorAnimation);
        Assert.Empty(HostLoop.Errors);
    }

    [Fact]
    public void TheItemBoxSpinsAndGivesItsReward()
    {
        World.Fresh();
        RaceControl race = RaceTests.StartRace(2, new DriverProfile(), SpecialRule.NoWeapon);
        GameObject player = race.GetPlayerCar();
        Renderer hudBox = GameObject.Find("item_box_HUD").renderer;

        // The player is fed into the item box as a trigger entry, and the HUD box shows on the
        // next frame.
        GameObject.Find("ItemBox").SendMessage("OnTriggerEnter", player.GetComponent<BoxCollider>());
        HostLoop.Frame();
        Assert.True(hudBox.enabled);
        HostLoop.RunFrames(130);
        // After 130 frames the spin has ended with one money box, and after 130 more the HUD box
        // is hidden.
        Assert.Equal(1, player.GetComponent<CarStatsInRace>().moneyBoxCount);
        HostLoop.RunFrames(130);
        Assert.False(hudBox.enabled);
        Assert.Empty(HostLoop.Errors);
    }
}
