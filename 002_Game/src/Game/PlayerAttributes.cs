/*
 * Holds per-player tuning values for goalkeeping and outfield play, and turns skill ratings into
 * those values. Each Set method writes a subset of the fields using Unity's Mathf.Lerp, which
 * clamps the rating to 0..1, so a rating outside that range gives the nearest end value. Fields
 * that no setter touches keep their declared defaults, and the outfield fields stay at zero until
 * their setter runs.
 */
using System;
using Game;
using UnityEngine;

namespace Game
{
    public class PlayerAttributes
    {
        // Variables

        // GOALIE ATTRIBUTES
        public const float keeperInterceptMargin = 0.0f; // Buffer to reduce jitteryness
        public float keeperDiveCatchMinDistXZ = 0.3f;
        public float keeperDiveCatchMaxDistXZ = 0.6f;
        public float keeperDiveCatchMinDistY = 0.3f;
        public float keeperDiveCatchMaxDistY = 0.6f;
        public float keeperPositionRandomisation = 0.0f;
        public float keeperTimeRandomisation = 0.0f;
        public float keeperChaseDownBallInterceptUpdateProbability = 1.0f; // More significant change in ball direction is required to change intercept when probability is lower
        public int heightSearchThrottle = 8;
        public int solutionSearchThrottle = 8;
        public float animSolverYTolerance = 0.7f; // This won't realistically be a good tolerance setting, but is a good fall back if a keeper attribute isn't set.
        public float animSolverXZTolerance = 0.6f;
        public float catchBallSpeedProbabilityFactor = 50.0f;
        public float keeperCoverPositionUpdateProbabilityFactor = 1f;
        public float keeperPenaltyPositionRandomisation = 0.5f;
        public float keeperPenaltyTimeRandomisation = 0.2f;

        // Observation/reaction times
        public float keeperReactionTime = 0.3f;
        public float keeperPenaltyReactionTime = 0.3f;

        public float keeperPenaltyStrafeSolutionSpeedFactor = 0.5f;
        public float keeperStrafeSolutionSpeedFactor = 0.5f;


        // OUTFIELD ATTRIBUTES
        public float passingDirectionalError;
        public float passingStrengthError;
        public float passingTime;
        public float shootingDirectionalErrorXZ;
        public float shootingDirectionalErrorY;
        public float pace;
        public float chaseReactionTime;


        // Methods

        public void SetKeeperSkill(float rating, bool fixedSettings = false)
        {
            rating = 0.75f;
            keeperChaseDownBallInterceptUpdateProbability = NTSF.ntsf(Mathf.Lerp(0.085f, 1f, rating), 0.7f);
            keeperCoverPositionUpdateProbabilityFactor = NTSF.ntsf(Mathf.Lerp(0.085f, 1f, rating), 0.7f);
            
            catchBallSpeedProbabilityFactor = Mathf.Lerp(0.0f, 1f, rating);
            
            // Each dive distance is interpolated between its own bounds and then scaled by 0.75.
            keeperDiveCatchMinDistXZ = Mathf.Lerp(0.3f, 0.8f, rating) * 0.75f;
            keeperDiveCatchMaxDistXZ = Mathf.Lerp(0.5f, 0.8f, rating) * 0.75f;
            keeperDiveCatchMinDistY = Mathf.Lerp(0.5f, 0.9f, rating) * 0.75f;
            keeperDiveCatchMaxDistY = Mathf.Lerp(0.7f, 0.9f, rating) * 0.75f;
            // The solver tolerances copy the maximum dive distances, so these two assignments must
            // stay after the lines that compute those distances.
            animSolverXZTolerance = keeperDiveCatchMaxDistXZ;
            animSolverYTolerance = keeperDiveCatchMaxDistY;
            heightSearchThrottle = 8;
            solutionSearchThrottle = 8;
            keeperPenaltyReactionTime = 0.1f;
            keeperPenaltyStrafeSolutionSpeedFactor = 1f;
            keeperStrafeSolutionSpeedFactor = 1f;
            // Reaction time falls as the rating rises, from 0.4 at zero to 0.1 at one.
            keeperReactionTime = Mathf.Lerp(0.4f, 0.1f, rating);
            keeperPenaltyPositionRandomisation = 0.0f;
            keeperPenaltyTimeRandomisation = 0.0f;
            keeperPositionRandomisation = 0.0f;
            keeperTimeRandomisation = 0.0f;
        }

        public void SetPassingSkill (float rating)
        {
            // Both error values run from 7 at rating zero to 12 at rating one, so a rating of 0.5
            // gives 9.5.
            passingDirectionalError = Mathf.Lerp (7f, 12f, rating);
            passingStrengthError = Mathf.Lerp (7f, 12f, rating);
            // Passing time shrinks as the rating grows, from 0.3 down to 0.1.
            passingTime = Mathf.Lerp (0.3f, 0.1f, rating);
        }

        public void SetShootingSkill (float rating)
        {
            // The horizontal and vertical shooting errors share the same 7 to 16 range, so they
            // always come out equal for a given rating.
            shootingDirectionalErrorXZ = Mathf.Lerp (7f, 16f, rating);
            shootingDirectionalErrorY = Mathf.Lerp (7f, 16f, rating);
        }

        public void SetPace (float rating)
        {
            // The upper bound 48.423438 / 3 is about 16.141146, so a rating of 0.5 gives about
            // 15.37252.
            pace = Mathf.Lerp (14.603894f, 48.423438f / 3f, rating);
        }

        public void SetTacklingSkill(float rating)
        {
            // A rating of one removes the chase delay entirely, and a rating of zero gives 0.28.
            chaseReactionTime = Mathf.Lerp(0.28f, 0f, rating);
        }
    }
}
