/*
 * Keeps an ordered list of AStep objects. The constructors copy the list by cloning each step, so
 * a null step in the source throws. AddStep appends a step by reference.
 */
using System.Collections.Generic;

public class StepManager
{
    public List<AStep> Steps;

    public StepManager()
    {
        Steps = new List<AStep>();
    }
    
    public StepManager(List<AStep> steps)
    {
        Steps = steps != null ? steps.Clone<AStep>() as List<AStep> : new List<AStep>();
    }
    
    public StepManager(StepManager other)
    {
        Steps = other.Steps != null ? other.Steps.Clone<AStep>() as List<AStep> : new List<AStep>();
    }
    
    public void AddStep(AStep step)
    {
        Steps.Add(step);
    }

    public StepManager Clone()
    {
        return new StepManager(this);
    }
}
