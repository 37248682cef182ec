/*
 * Computes video display timings from a horizontal resolution, a line count and a refresh rate,
 * using either a reduced-blanking formula or a standard blanking formula chosen by a flag.
 * calculateTiming estimates the line period, sizes the vertical and horizontal blanking, rounds
 * the pixel clock down and recomputes the achieved frequencies. It then packs active sizes,
 * cumulative porch and sync positions and totals into a TIMINGRESULT. CalculatePixelClock repeats
 * only the reduced-blanking clock path, with margins supplied by the caller. Both methods are
 * static and share the constants, and calculateTiming appends numbered intermediate values to the
 * shared STRINGOUT_VERBOSE writer while VERBOSE is set.
 */
using System;
using System.IO;

namespace Meltenex.VESACVT
{
    //https://en.wikipedia.org/wiki/Coordinated_Video_Timings#Reduced_blanking

    public static class  VESACVT
    {
        // Constant definitions
        private const double def_CLOCK_STEP = 0.25;
        /// <summary>
        /// Percentage of the rounded width, and of the field lines, used for each margin when
        /// margins are requested.
        /// </summary>
        private const double def_MARGIN_PERCENT = 1.8;
        private const double def_H_SYNC_PER = 8.0;
        private const double def_CELL_GRAN = 8.4999;
        /// <summary>
        /// Character cell size: widths, margins and horizontal sync are floored to multiples of
        /// this, and standard blanking to multiples of twice this.
        /// </summary>
        private const double def_CELL_GRAN_RND = 8.0;
        private const double def_MIN_V_BPORCH = 3.0;
        private const double def_MIN_V_BPORCH_RND = 3.0;
        private const double def_M = 600.0;
        private const double def_C = 40.0;
        private const double def_K = 128.0;
        private const double def_J = 20.0;
        private const double def_MIN_VSYNC_BP = 550.0;  // Minimum vertical sync + back porch interval (µs).
        private const double def_H_SYNC_PERCENT = 8.0;
        private const double def_RB_MIN_V_BPORCH = 6.0;
        private const double def_RB_V_FPORCH = 3.0;
        /// <summary>
        /// Minimum vertical blanking time in µs for reduced blanking; it is divided by the
        /// estimated line period to get a count of blanking lines.
        /// </summary>
        private const double def_RB_MIN_V_BLANK = 460.0;
        private const double def_RB_H_SYNC = 32.0;
        /// <summary>
        /// Fixed reduced-blanking width, so the total width is always the active width plus 160
        /// pixels.
        /// </summary>
        private const double def_RB_H_BLANK = 160.0;
        /// <summary>
        /// In standard blanking, the ideal duty cycle is C' minus M' times the line period in ms,
        /// floored at def_J percent.
        /// </summary>
        private const double def_C_PRIME = 30.0;
        private const double def_M_PRIME = 300.0;


        /// <summary>
        /// When true, calculateTiming writes each intermediate value to STRINGOUT_VERBOSE.
        /// </summary>
        public static Boolean VERBOSE { get; set; } = false;

        /// <summary>
        /// Static and shared by every call; each verbose call appends its lines, labelled with step
        /// numbers, to this writer.
        /// </summary>
        public static readonly StringWriter STRINGOUT_VERBOSE = new StringWriter();

        /// <summary>
        /// Writes one "step: label: value" line, and only when VERBOSE is set.
        /// </summary>
        static void print_value (double n, String name, double val)
        { 
            if ( VERBOSE )
                STRINGOUT_VERBOSE.WriteLine(n + ": " + name + ": " +  val);
        }

        /// <summary>
        /// The hRes_* and vRes_* fields are cumulative positions: the active size, then plus the
        /// front porch, then plus the sync width, truncated to int. The separate width fields keep
        /// their double values.
        /// </summary>
        public struct TIMINGRESULT
        {
            public int hRes,
                 hRes_fporch,
                 hRes_fPorch_sync,
                 hTotal,
                 vRes,
                 vRes_fPorch,
                 vRes_fPorch_sync,
                 vTotal;
            public double pixelClock,
                h_freq,
                v_freq,
                real_v_rate;
            public Boolean isReducedBlank, 
                isInterlaced;
            public double hRightMargin, hLeftMargin,
                vTopMargin, vBotMargin,
                hFrontPorch,
                hSyncWidth,
                vFrontPorch,
                vSyncWidth;
        }

        /// <summary>
        /// freq is the requested field rate in Hz. The result gives the pixel clock in MHz, the
        /// horizontal frequency in kHz and the vertical rate in Hz. Enabled margins widen the
        /// totals, but hRes and vRes stay the unmargined active size.
        /// </summary>
        public static TIMINGRESULT calculateTiming(int h_pixels, int v_lines, float freq, Boolean interlaced, Boolean reduced_blank = true, bool margins = false)
        {
            STRINGOUT_VERBOSE.Flush();
            double c_prime;
            double h_period_est;
            double h_back_porch, h_front_porch, hblank, htot, hsyncw, vspera, act_vbi_lines, vtot, v_front_porch;
            double pixclk, actpixclk, hfreq, vfreq, actfreq;
            double left_margin, right_margin;
            int step;

            double v_field_rate_rqd = freq;
            print_value(1, "[V FIELD RATE RQD]", v_field_rate_rqd);

            // The width is floored to a multiple of 8, so 1925 becomes 1920, and every later step
            // uses this value.
            var h_pixels_rnded = Math.Floor(h_pixels / def_CELL_GRAN_RND) * def_CELL_GRAN_RND;
            print_value(2, "[H PIXELS RND]", h_pixels_rnded);

            string aspect_ratio;
            double v_sync_width;

            // The first ratio whose rounded width matches sets the vertical sync width in lines.
            // For 1920x1080, 4:3 gives 1440 and fails, while 16:9 gives 1920 and matches, so the
            // sync width is 5.
            if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 4.0 / 3) / def_CELL_GRAN_RND))
            { aspect_ratio = "4:3"; v_sync_width = 4; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 16.0 / 9) / def_CELL_GRAN_RND))
            { aspect_ratio = "16:9"; v_sync_width = 5; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 16.0 / 10) / def_CELL_GRAN_RND))
            { aspect_ratio = "16:10"; v_sync_width = 6; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 5.0 / 4) / def_CELL_GRAN_RND))
            { aspect_ratio = "5:4"; v_sync_width = 7; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 15.0 / 9) / def_CELL_GRAN_RND))
            { aspect_ratio = "15:9"; v_sync_width = 7; }
            else
            { aspect_ratio = "Custom"; v_sync_width = 10; }

            if (VERBOSE)
            {
                STRINGOUT_VERBOSE.WriteLine(" 2.5: [ASPECT_RATIO]           :" + aspect_ratio);
                STRINGOUT_VERBOSE.WriteLine(" 2.5: [V SYNC]                 :" + v_sync_width);
            }

            // Each side margin is 1.8% of the width floored to a cell multiple: for 1920 pixels,
            // 34.56 becomes 32.
            left_margin = margins ? Math.Floor(h_pixels_rnded * def_MARGIN_PERCENT / 100 / def_CELL_GRAN_RND) * def_CELL_GRAN_RND : 0;
            right_margin = left_margin;
            print_value(3, "[LEFT MARGIN (PIXELS)]", left_margin);
            print_value(3, "[RIGHT MARGIN (PIXELS)]", right_margin);

            var act_pixels = h_pixels_rnded + left_margin + right_margin;
            print_value(4, "[TOTAL ACTIVE PIXELS]", act_pixels);

            // Interlaced modes are computed per field, so the line count is halved and floored,
            // and half a line is added to the vertical total below.
            var v_lines_rnded = interlaced ? Math.Floor(v_lines / 2.0) : Math.Floor((double)v_lines);
            print_value(5, "[V LINES RND]", v_lines_rnded);

            // Top and bottom margins are equal: 1.8% of the field lines, floored, so 1080 lines
            // give 19.
            var top_margin_num = margins ? Math.Floor(def_MARGIN_PERCENT / 100 * v_lines_rnded) : 0;
            print_value(6, "[TOP MARGIN (LINES)]", top_margin_num);
            print_value(6, "[BOT MARGIN (LINES)]", top_margin_num);

            var interlace = interlaced ? .5 : 0;
            print_value(7, "[INTERLACE]", interlace);

            if (reduced_blank)
            {
                hblank = def_RB_H_BLANK;
                // Line period estimate in µs: the frame time minus the minimum blanking, shared
                // over the active lines. For 1920x1080 at 60 Hz this is (16666.67 - 460) / 1080 =
                // 15.006.
                h_period_est = (1000000 / v_field_rate_rqd - def_RB_MIN_V_BLANK) / (v_lines_rnded + 2 * top_margin_num);
                print_value(8, "[H PERIOD EST]", h_period_est);

                vspera = def_RB_MIN_V_BLANK / h_period_est;
                print_value(9, "[Actual VBI LINES]", vspera);
                // Always adds one line after flooring, so 30.65 becomes 31, and an exact 30 would
                // become 31 as well.
                vspera = Math.Floor(vspera) + 1;
                print_value(9, "[VBI LINES]", vspera);


                // Blanking must hold at least the front porch, the sync and the minimum back
                // porch, which is 3 + 5 + 6 = 14 lines for 16:9.
                var min_vbi_lines = def_RB_V_FPORCH + v_sync_width + def_RB_MIN_V_BPORCH;
                act_vbi_lines = vspera < min_vbi_lines ? min_vbi_lines : vspera;
                print_value(10, "[Minimum VBI Lines]", min_vbi_lines);
                print_value(10, "[ACT VBI LINES]", act_vbi_lines);

                // In the running example this gives 31 + 1080 = 1111 lines, and the horizontal
                // total is 1920 + 160 = 2080.
                vtot = act_vbi_lines + v_lines_rnded + 2 * top_margin_num + interlace;
                print_value(11, "[TOTAL V LINES]", vtot);

                htot = act_pixels + def_RB_H_BLANK;
                print_value(12, "[TOTAL PIXELS]", htot);

                // Clock in MHz from the rate times both totals: 60 * 1111 * 2080 / 1e6 = 138.65,
                // floored to the 0.25 step as 138.5.
                pixclk = v_field_rate_rqd * vtot * htot / 1000000;
                print_value(13, "[Non-rounded PIXEL FREQ]", pixclk);
                actpixclk = def_CLOCK_STEP * Math.Floor(pixclk / def_CLOCK_STEP);
                print_value(13, "[ACT PIXEL FREQ]", actpixclk);
                // Verbose step numbers differ by branch, so the shared steps below continue from
                // whichever value is set here.
                step = 14;
            }
            else
            {
                // Line period in µs: the field time minus the minimum sync-plus-back-porch time,
                // divided by the active lines, margins, minimum porch and interlace. For 1920x1080
                // at 60 Hz this is (16666.67 - 550) / 1083 = 14.88.
                h_period_est = (1 / v_field_rate_rqd - def_MIN_VSYNC_BP / 1000000)
                    / (v_lines_rnded + 2 * top_margin_num + def_MIN_V_BPORCH + interlace) * 1000000;

                print_value(8, "[H PERIOD EST]", h_period_est);

                vspera = def_MIN_VSYNC_BP / h_period_est;
                print_value(9, "[Actual V_SYNC_BP]", vspera);
                vspera = Math.Floor(vspera) + 1;
                print_value(9, "[Estimated V_SYNC_BP]", vspera);
                // Sync plus back porch is at least the sync width plus 3 lines; here 550 / 14.88 =
                // 36.96 becomes 37, well above that minimum.
                vspera = vspera < (v_sync_width + def_MIN_V_BPORCH) ? (v_sync_width + def_MIN_V_BPORCH) : vspera;
                print_value(9, "[V_SYNC_BP]", vspera);

                print_value(10, "[Back porch]", vspera - v_sync_width);

                // The minimum porch constant is added here as the front porch: 1080 + 37 + 3 =
                // 1120 lines.
                vtot = v_lines_rnded + 2 * top_margin_num + vspera + interlace + def_MIN_V_BPORCH;
                print_value(11, "[TOTAL V LINES]", vtot);

                // The ideal blanking duty cycle in percent falls as the line period grows: 30 -
                // 300 * 14.88 / 1000 = 25.54.
                c_prime = def_C_PRIME - def_M_PRIME * h_period_est / 1000;
                print_value(12, "[IDEAL DUTY CYCLE]", c_prime);

                // The duty cycle never drops below def_J, which is 20 percent.
                var duty_cycle = c_prime < def_J ? def_J : c_prime;

                // Blanking is floored to a multiple of 16, so each half stays cell-aligned: 1920 *
                // 25.54 / 74.46 = 658.4 becomes 656, giving a total of 2576.
                hblank = Math.Floor(act_pixels * duty_cycle / (100 - duty_cycle) / (2 * def_CELL_GRAN_RND)) * (2 * def_CELL_GRAN_RND);

                print_value(13, "[H BLANK]", hblank);
                htot = act_pixels + hblank;
                print_value(14, "[TOTAL PIXELS]", htot);

                // Pixels per µs equals MHz: 2576 / 14.88 = 173.1, floored to 173.0.
                pixclk = htot / h_period_est;
                print_value(15, "[Non-rounded PIXEL FREQ]", pixclk);
                actpixclk = def_CLOCK_STEP * Math.Floor(pixclk / def_CLOCK_STEP);
                print_value(15, "[ACT PIXEL FREQ]", actpixclk);
                step = 16;
            }

            // The frequencies are recomputed from the rounded clock, so they can differ from the
            // request. In the reduced example, 1000 * 138.5 / 2080 = 66.59 kHz, and then 1000 *
            // 66.59 / 1111 = 59.93 Hz.
            hfreq = 1000 * actpixclk / htot;
            print_value(step, "[ACT H FREQ]", hfreq);
            step++;

            vfreq = 1000 * hfreq / vtot;
            print_value(step, "[ACT FIELD RATE]", vfreq);
            step++;

            // An interlaced frame holds two fields, so the frame rate is half the field rate.
            actfreq = interlaced ? vfreq / 2 : vfreq;
            print_value(step, "[ACT FRAME RATE]", actfreq);

            // The back porch is half the blanking; the sync and the front porch share the other
            // half.
            h_back_porch = hblank / 2;
            print_value(20, "[H BACK PORCH]", h_back_porch);


            if (reduced_blank)
            { hsyncw = def_RB_H_SYNC; }
            else
            {
                // Standard sync is 8% of the total width floored to a cell multiple. A total of
                // 2576 gives 200, which leaves a front porch of 656 - 328 - 200 = 128.
                hsyncw = Math.Floor(def_H_SYNC_PERCENT / 100 * htot / def_CELL_GRAN_RND) * def_CELL_GRAN_RND;
            }
            print_value(21, "[H SYNC RND]", hsyncw);

            h_front_porch = hblank - h_back_porch - hsyncw;
            print_value(22, "[H FRONT PORCH]", h_front_porch);

            // Both branches give a 3-line vertical front porch, each through its own constant.
            v_front_porch = reduced_blank ? def_RB_V_FPORCH : def_MIN_V_BPORCH;
            print_value(23, "[V FRONT PORCH]", v_front_porch);

            TIMINGRESULT res = new TIMINGRESULT();
            // The casts truncate, and the positions count from the start of active video without
            // the left margin.
            res.hRes = (int)h_pixels_rnded;
            res.hRes_fporch = (int)(h_pixels_rnded + h_front_porch);
            res.hFrontPorch = h_front_porch;
            res.hRes_fPorch_sync = (int)(h_pixels_rnded + h_front_porch + hsyncw);
            res.hSyncWidth = hsyncw;
            res.hTotal = (int)htot;
            res.hRightMargin = right_margin;
            res.hLeftMargin = left_margin;

            res.vRes = (int)v_lines_rnded;
            res.vRes_fPorch = (int)(v_lines_rnded + v_front_porch);
            res.vFrontPorch = v_front_porch;
            res.vRes_fPorch_sync = (int)(v_lines_rnded + v_front_porch + v_sync_width);
            res.vSyncWidth = v_sync_width;
            res.vTotal = (int)vtot;
            res.vTopMargin = top_margin_num;
            res.vBotMargin = top_margin_num;
                                          
            res.pixelClock = actpixclk;
            res.h_freq = hfreq;
            // v_freq keeps the requested rate, while real_v_rate gets the rate achieved after
            // clock rounding.
            res.v_freq = freq;
            res.real_v_rate = vfreq;
            res.isInterlaced = interlaced;
            res.isReducedBlank = reduced_blank;

            return res;
        }

        /// <summary>
        /// Repeats the reduced-blanking pixel clock calculation with explicit margins, which are
        /// pixels for the left and right sides and lines for the top and bottom. It returns MHz on
        /// the 0.25 step.
        /// </summary>
        public static double CalculatePixelClock(int h_pixels, int v_lines, double left_margin, double right_margin, double top_margin, double bot_margin, double freq, bool interlaced)
        {
            double interlace = interlaced ? 0.5 : 0;
            double v_lines_rnded = interlaced ? Math.Floor(v_lines / 2.0) : Math.Floor((double)v_lines);
            // Same line period estimate as the reduced-blanking branch of calculateTiming, with
            // the top and bottom margins passed separately.
            double h_period_est = (1000000 / freq - def_RB_MIN_V_BLANK) / (v_lines_rnded + top_margin + bot_margin);
            var vbi_lines = def_RB_MIN_V_BLANK / h_period_est;
            vbi_lines = Math.Floor(vbi_lines) + 1;
            var act_pixels = h_pixels + left_margin + right_margin;
            // ASPECT RATIO
            int asp = 0;
            var h_pixels_rnded = Math.Floor(h_pixels / def_CELL_GRAN_RND) * def_CELL_GRAN_RND;
            // asp holds the vertical sync width in lines, picked by the same aspect test as
            // calculateTiming, and it only feeds the minimum blanking count.
            if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 4.0 / 3) / def_CELL_GRAN_RND))
            { asp = 4; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 16.0 / 9) / def_CELL_GRAN_RND))
            { asp = 5; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 16.0 / 10) / def_CELL_GRAN_RND))
            { asp = 6; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 5.0 / 4) / def_CELL_GRAN_RND))
            { asp = 7; }
            else if (h_pixels_rnded == def_CELL_GRAN_RND * Math.Floor((v_lines * 15.0 / 9) / def_CELL_GRAN_RND))
            { asp = 7; }
            else
            { asp = 10; }
            var min_vbi_lines = def_RB_V_FPORCH + asp + def_RB_MIN_V_BPORCH;
            var act_vbi_lines = vbi_lines < min_vbi_lines ? min_vbi_lines : vbi_lines;
            // Vertical total in lines, including half a line when interlaced.
            var vtot = act_vbi_lines + v_lines_rnded + top_margin + bot_margin + interlace;
            var htot = act_pixels + def_RB_H_BLANK;
            var pixclk = freq * vtot * htot / 1000000;
            pixclk = def_CLOCK_STEP * Math.Floor(pixclk / def_CLOCK_STEP);
            return pixclk;
        }
    }
}
