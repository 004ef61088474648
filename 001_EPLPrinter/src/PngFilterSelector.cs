/*
 * Picks a PNG row filter that is fixed, cycles through all five types, or is chosen adaptively
 * from per-filter statistics of earlier rows. The constructor settles the starting filter and, for
 * the aggressive modes, a re-evaluation interval in rows. ShouldSkipFilter marks the filter
 * unknown once that interval has passed since the last UpdateStatistics call. ChooseFilter then
 * compares the stored sums or entropies, each divided by the weight set through SetFilterWeights.
 */
using System;

internal sealed class PngFilterSelector
{
    internal PngFilterSelector(PngImageInfo imgInfo, FilterType filterType)
    {
        this.imgInfo = imgInfo;
        this.filterType = filterType;
        // A negative type leaves the choice to the image: FILTER_NONE when ahe and ahd are both
        // under 8, when aho is set, or when ahf is under 8, and FILTER_PAETH otherwise.
        if ((int)filterType < 0)
        {
            if ((imgInfo.ahe < 8 && imgInfo.ahd < 8) || imgInfo.aho || imgInfo.ahf < 8)
            {
                this.st0 = FilterType.FILTER_NONE;
            }
            else
            {
                this.st0 = FilterType.FILTER_PAETH;
            }
        }
        else
        {
            this.st0 = filterType;
        }
        // FILTER_AGGRESSIVE re-evaluates every SAMPLING (8) rows and FILTER_VERYAGGRESSIVE every
        // row; other types keep tolerance at -1, which disables re-evaluation.
        if (filterType == FilterType.FILTER_AGGRESSIVE)
        {
            this.tolerance = SAMPLING;
        }
        if (filterType == FilterType.FILTER_VERYAGGRESSIVE)
        {
            this.tolerance = 1;
        }
    }

    internal bool ShouldSkipFilter(int numRow)
    {
        // With tolerance 8 and statistics last recorded for row 16, rows 17 to 23 keep the current
        // filter and row 24 resets it to unknown. Because numRowvali starts far negative, the
        // first check in an aggressive mode always triggers a search.
        if (this.tolerance > 0 && this.numRowvali + this.tolerance <= numRow)
        {
            this.st0 = FilterType.FILTER_UNKNOWN;
            return true;
        }
        return false;
    }

    internal void SetFilterWeights(double none, double sub, double up, double average, double paeth)
    {
        this.toleranceHist = new double[]
        {
            none,
            sub,
            up,
            average,
            paeth
        };
    }

    internal bool IsAggressive()
    {
        return this.tolerance > 0;
    }

    internal void UpdateStatistics(int rown, FilterType type, double sum, int[] histo, bool useEntropy)
    {
        this.numRowvali = rown;
        this.prevEntropia[(int)type] = sum;
        if (histo != null)
        {
            // Row 0 takes the new histogram as it is; later rows blend 30% of the running
            // frequency with 70% of the new normalized count.
            double alpha = rown == 0 ? 0d : 0.3;
            double alphaM = 1d - alpha;
            double entropy = 0d;
            for (int i = 0; i < 256; i++)
            {
                double v = (double)histo[i] / (double)this.imgInfo.ahd;
                v = this.frequency256[i] * alpha + v * alphaM;
                if (useEntropy)
                {
                    // Bins at or below 1e-8 add nothing, which keeps the logarithm away from zero;
                    // the negated sum is stored as that filter's entropy.
                    entropy += v > 1e-08 ? v * Math.Log(v) : 0d;
                }
                else
                {
                    this.frequency256[i] = v;
                }
            }
            this.fEntropia[(int)type] = -entropy;
        }
    }

    internal FilterType ChooseFilter(int rown, bool useEntropy)
    {
        if (this.st0 == FilterType.FILTER_UNKNOWN)
        {
            if (rown == 0)
            {
                this.st0 = FilterType.FILTER_SUB;
            }
            else
            {
                double best = double.MaxValue;
                // Each score is divided by its weight, so a larger weight favours that filter.
                // With sums of 100 for none and 110 for Paeth, 100/1.1 ≈ 90.9 against 110/1.2 ≈
                // 91.7 picks none. Because the test uses <=, ties go to the later index.
                for (int i = 0; i < 5; i++)
                {
                    double value = useEntropy ? this.fEntropia[i] : this.prevEntropia[i];
                    value /= this.toleranceHist[i];
                    if (value <= best)
                    {
                        best = value;
                        this.st0 = (FilterType)i;
                    }
                }
            }
        }
        if (this.filterType == FilterType.FILTER_CYCLIC)
        {
            // Cyclic mode advances one type per call and wraps after index 4.
            this.st0 = (FilterType)(((int)this.st0 + 1) % 5);
        }
        return this.st0;
    }

    private readonly PngImageInfo imgInfo;

    private readonly FilterType filterType;

    private FilterType st0;

    private int numRowvali = -1000000;

    private double[] prevEntropia = new double[5];

    private double[] fEntropia = new double[5];

    private const int SAMPLING = 8;

    private double[] toleranceHist = new double[]
    {
        1.1,
        1.1,
        1.1,
        1.1,
        1.2
    };

    private int tolerance = -1;

    private double[] frequency256 = new double[256];
}
