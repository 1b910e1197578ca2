using UnityEngine;

public static class CrowdAI
{
    public static void StepUpdate()
    {
        var audio = AudioManager._;
        if (AudioManager.crowdOn)
        {
            // With ball z at half of Tunables.pitchLength, the ratio is 0.5, so pitch becomes
            // 1.025 and volume (next line) 1.2.
            AudioManager._.currentAmbientPitchModifier = 1f + Mathf.Abs(Game.Ball._.pos.z / Tunables.pitchLength) * 0.05f;
            AudioManager._.currentAmbientVolumeModifier = 1f + Mathf.Abs(Game.Ball._.pos.z / Tunables.pitchLength) * 0.4f;

            // Excitement blend
            var excitement = Mathf.Abs(Game.Ball._.pos.z / Tunables.pitchLength);
            const float sideShoutsWeight = 0.2f;
            const float sideShoutsScale = 0.8f;
            const float sideShoutsMin = 1.0f;
            // At x = 0 this gives 0.2 + 0.8 = 1; at |x| equal to pitchWidth it falls to 0.2.
            var sideShouts = sideShoutsWeight + (sideShoutsScale * (sideShoutsMin - Mathf.Abs(Game.Ball._.pos.x / Tunables.pitchWidth)));
            var newTargetVolume = sideShouts * excitement * excitement;

            // Attack or defend based on current possession
            if (Game.Master._.currentPossessor != null)
            {
                if (Game.Master._.currentPossessor.captain.playUpwards == Game.Ball._.pos.z < 0)
                {
                    newTargetVolume = 0f;
                }
            }
            else
            {
                newTargetVolume = 0f;
            }
            newTargetVolume = Mathf.Clamp01(newTargetVolume);

            // Lag out to new volume
            var laggingFade = 0.005f;
            // The lag moves 0.005 per call and holds once within one step of the target, so rising
            // from 0 to 1 takes about 200 calls.
            if (newTargetVolume > audio.excitementLag + laggingFade)
            {
                audio.excitementLag += laggingFade;
            }
            if (newTargetVolume < audio.excitementLag - laggingFade)
            {
                audio.excitementLag -= laggingFade;
            }

            // Apply final volume and pitch
            audio.Get2D(AudioManager.Chan2D.ExcitedCrowd).volume = AudioManager.VolumeLevels.excitedCrowd * audio.excitementLag * AudioManager.VolumeLevels.excitedCrowd * AudioManager.VolumeLevels.crowd;
            audio.Get2D(AudioManager.Chan2D.ExcitedCrowd).pitch = 0.95f + (newTargetVolume / 10f);
        }
    }
}
