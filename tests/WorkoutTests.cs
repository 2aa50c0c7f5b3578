// The workout that the app builds at start for the default settings.
using System.Linq;
using Xunit;

public class WorkoutTests
{
    [Fact]
    public void DefaultWorkoutIsTheEasySessionWithItsDuration()
    {
        WorkoutSession session = WorkoutSessionLibrary.sharedManager.getLastPerformedSession();
        Workout workout = WorkoutManager.sharedManager.createWorkout(session, new WorkoutOptions());
        Assert.Equal(new[] { "ust", "pav", "flo", "bri", "bhu" }, workout.session.exercises.Select(e => e.name));
        // The expected length sums each exercise's step durations times its repetitions.
        float expected = workout.session.exercises.Sum(e => e.steps.Sum(s => s.duration) * e.repetitions);
        // The comparison holds to 3 decimal places, which tolerates float summation order.
        Assert.Equal(expected, workout.duration(), 3);
        // This guards against both sides being zero and passing trivially.
        Assert.True(expected > 0);
    }
}
