/*
 * Checks VESACVT.calculateTiming against CVT results for 1920 × 1080 at 60 Hz, with normal and
 * reduced blanking, and for 640 × 200 reduced. The timing fields are running positions: active
 * plus front porch, then plus sync, then total.
 */
using Meltenex.VESACVT;
using Xunit;

namespace ElbeLix.Tests
{
    public class VesaCvtTests
    {
        [Fact]
        public void CalculateTiming_MatchesCvtFor1080p60()
        {
            VESACVT.TIMINGRESULT cvt = VESACVT.calculateTiming(1920, 1080, 60, false, false);
            Assert.Equal(new[] { 2048, 2248, 2576, 1083, 1088, 1120 }, new[] { cvt.hRes_fporch, cvt.hRes_fPorch_sync, cvt.hTotal, cvt.vRes_fPorch, cvt.vRes_fPorch_sync, cvt.vTotal });
            // The clock of 2576 × 1120 × 60 Hz = 173,107,200 Hz is rounded down to a 0.25 MHz
            // step.
            Assert.Equal(173.00, cvt.pixelClock);

            VESACVT.TIMINGRESULT reduced = VESACVT.calculateTiming(1920, 1080, 60, false, true);
            Assert.Equal(new[] { 1968, 2000, 2080, 1083, 1088, 1111 }, new[] { reduced.hRes_fporch, reduced.hRes_fPorch_sync, reduced.hTotal, reduced.vRes_fPorch, reduced.vRes_fPorch_sync, reduced.vTotal });
            // 138.65 MHz rounds down to 138.50; 138.5 MHz / 2080 gives 66.59 kHz, and that divided
            // by 1111 lines gives 59.93 Hz.
            Assert.Equal(138.50, reduced.pixelClock);
            Assert.Equal(66.59, reduced.h_freq, 2);
            Assert.Equal(59.93, reduced.real_v_rate, 2);
        }

        [Fact]
        public void ReducedBlanking_KeepsTheMinimumVerticalBackPorch()
        {
            VESACVT.TIMINGRESULT reduced = VESACVT.calculateTiming(640, 200, 60, false, true);
            // The back porch is 219 − 213 = 6 lines, and 800 × 219 × 60 Hz = 10.51 MHz rounds down
            // to 10.50.
            Assert.Equal(new[] { 688, 720, 800, 203, 213, 219 }, new[] { reduced.hRes_fporch, reduced.hRes_fPorch_sync, reduced.hTotal, reduced.vRes_fPorch, reduced.vRes_fPorch_sync, reduced.vTotal });
            Assert.Equal(10.50, reduced.pixelClock);
            Assert.Equal(59.93, reduced.real_v_rate, 2);

            Assert.Equal(10.50, VESACVT.CalculatePixelClock(640, 200, 0, 0, 0, 0, 60, false));
        }
    }
}
