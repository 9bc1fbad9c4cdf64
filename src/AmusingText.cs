/*
 * Shows a randomly picked tip on the SpriteText of the same object. It picks one on Awake and then
 * a new one every timeToChange seconds, never repeating the tip shown just before.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteText))]
public class AmusingText : MonoBehaviour {
    /// <summary>
    /// Seconds since the last change, built up from frame deltas.
    /// </summary>
    float timer = 0;
    /// <summary>
    /// Index of the tip on screen. It starts at -1 so that any index is accepted on the first pick.
    /// </summary>
    int current = -1;

    /// <summary>
    /// Seconds between changes. A value of zero or below keeps the first tip for good, because
    /// Update then never calls ChangeText.
    /// </summary>
    public float timeToChange;

    /// <summary>
    /// Tip pool shared by all instances, which ChangeText indexes into.
    /// </summary>
    static readonly string[] texts = new string[] {
        "After exploding your car will reappear flickering which indicates a temporary bullet-proof status.",
        "Landing safely after a flip will grant you a nitro.",
        "The car's nitro is ineffective in mid-air.",
        "Flip to get boost when you land",
        "Rollover your car or hit the roof and you will explode.",
        "Sometimes it's better to brake before a ramp to reduce time spent in mid-air.",
        "You can earn unlimited Multiplayer Points ( MP) by racing online.",
        "Earn 3x MP, 2.5x Rank Points and BIG pots by racing on betting mode.",
        "Random Mode will randomly select the same car and gun for all racers.",
        "Shoot bridges and blockades to destroy them.",
        "There are shortcuts in all tracks.",
        "Always try to break a player's winning streak in Multiplayer.",
        "Some shortcuts can be accessed only by braking before a jump.",
        "You will slow down if your car hits a blockade.",
        "Faster cars can break Carjacker's chain harpoon.",
        "Cars that flip slowly are best kept on the ground.",
        "Rockets and Missiles deal area damage hitting multiple enemies.",
        "Epic Flip is the highest flip combo.",
        "Click the ADD buttons to access the store.",
        "Watch videos and earn free MP.",
        "Start the game listening to your own music to replace the soundtrack.",
        "Congratulations to SPEEDFALCON, our Season 9 Champion!",
        "Driving to work will never feel the same after this race.",
        "If you think parallel parking is hard, try flipping and shooting at the same time.",
        "Road Warrior's first concept was brainstormed during a traffic jam.",
        "What's better than a car with a machine gun? A car with a missile!",
        "Some players believe the Pillager is a ghost. They never saw the car overtaking.",
        "Hit the road Jack.",
        "The narrator must be high on caffeine.",
        "I like the mechanic what's her name again? Oh right, Vanessa.",
        "I might take Vanessa for a ride some day. Just one more race, and I'll try.",
        "Need to fix that radio. It only plays the same songs over and over again.",
        "The number of skulls in a race indicates how difficult it is",
        "Races with a red tag have special rules",
        "Wanna meet the top players and learn their secrets? Join our forum.",
        "To win a Boss Race you must come out in 1st place to beat him and win his car."

    };
	void Awake () {
        ChangeText();
    }
	
	void Update () {
        timer += Time.deltaTime;
        // The check is strictly greater-than, so with timeToChange 3 the change comes on the first
        // frame where the total passes 3. The timer then restarts at zero instead of carrying over
        // the excess.
        if(timeToChange > 0 && timer > timeToChange) {
            ChangeText();
            timer = 0;
        }
	}

    void ChangeText() {
        int rnd;
        // Redraws until the index differs from the last one. Integer Random.Range excludes its
        // upper bound, so indices run from 0 to Length-1, and the Length > 1 guard stops an
        // endless loop when there is only one tip.
        do {
            rnd = Random.Range(0, texts.Length);
        } while(rnd == current && texts.Length > 1);
        current = rnd;
        GetComponent<SpriteText>().Text = texts[rnd];
    }
}
