// Stand-in for Meta.Numerics (not served): only the normal distribution that PicksViewModel
// draws simulated scores from, handed on to MathNet.Numerics.
using System;
using MathNet.Numerics.Distributions;

namespace Meta.Numerics.Statistics.Distributions
{
    public class NormalDistribution
    {
        private readonly double mean;
        private readonly double standardDeviation;

        public NormalDistribution(double mean, double standardDeviation)
        {
            this.mean = mean;
            this.standardDeviation = standardDeviation;
        }

        public double GetRandomValue(Random rng)
        {
            return Normal.Sample(rng, mean, standardDeviation);
        }
    }
}
