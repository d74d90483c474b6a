/*
 * Drives a progress bar through a job of three fixed steps. Waiting makes the bar indeterminate
 * and SetStep names the current step. CalculateIterationProgress splits the span from Value up to
 * PartEndValue into equal increments, so PartEndValue must be set first, and HandleIteration adds
 * one increment each time. Finished, Error and Reset end or clear a run. The PropertyChanged
 * attribute weaves change notifications into the properties for binding.
 */
using PropertyChanged;

namespace Planbilanz.Presentation {
    [AddINotifyPropertyChangedInterface]
    public class ProgressbarModel {
        private static readonly string[] steps = {
            "Buchungen laden und alte AUTO-Buchungen löschen",
            "Gegenbuchungen anlegen",
            "Summenbuchung anlegen",
        };

        private double iterationProgress;

        public bool IsIndeterminate { get; private set; }

        /// <summary>Progress in percent.</summary>
        public double Value { get; set; }

        /// <summary>Where the current part ends, in percent.</summary>
        public double PartEndValue { get; set; }

        public string Step { get; private set; }

        public void Waiting() => IsIndeterminate = true;

        public void Reset() {
            IsIndeterminate = false;
            Value = 0;
            Step = null;
        }

        public void Finished() {
            IsIndeterminate = false;
            Value = 100;
        }

        public void Error() => IsIndeterminate = false;

        /// <summary>Shares what is left up to PartEndValue among count iterations.</summary>
        public void CalculateIterationProgress(int count) {
            IsIndeterminate = false;
            // Example: Value 20, PartEndValue 50, count 3 gives 10 per iteration. With count 0 the
            // increment is 0, so HandleIteration leaves Value unchanged instead of adding an
            // infinite or NaN step.
            iterationProgress = count == 0 ? 0 : (PartEndValue - Value) / count;
        }

        public void HandleIteration() => Value += iterationProgress;

        /// <summary>
        /// step must be 0, 1 or 2; any other value throws IndexOutOfRangeException.
        /// </summary>
        public void SetStep(int step) => Step = steps[step];
    }
}
