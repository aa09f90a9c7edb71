/*
 * Drives the spin phase. Start aims the ball animation at the result by turning the zone distance
 * from the track's win zone into an offset. Update samples the wheel and the ball at the given
 * time. Stop halts both, clears bet confirmations, hands the result to the roulette and logs a
 * metric if the zone under the ball differs from the result.
 */
using UnityEngine;
using System.Collections.Generic;

namespace RouletteAction
{
    internal class SpinState: IState
    {
        public SpinState(Roulette _Roulette, float _StartTime, float _StopTime, CellType _Result, float _FinishTime)
        {
            Roulette = _Roulette;
            StartTime = _StartTime;
            StopTime = _StopTime;
            Result = _Result;
            FinishTime = _FinishTime;
        }

        public bool IsInited { get; set; }

        public float StartTime { get; private set; }

        public float StopTime { get; private set; }

        private Roulette Roulette { get; set; }

        private CellType Result { get; set; }

        private float FinishTime { get; set; }

        public void Start()
        {
            DialogManager.instance.Hide();
            EventManager.Instance.StartDelayEvents(EventManager.GameEventTypes);
            Roulette.GUICamera.SwitchToView(ViewModeRoulette.SPIN);
            
            // The offset is the zone count times ZoneAngle; for example, 32 zones with a ZoneAngle
            // of 10 gives 320.
            var flightTime = Roulette.ZoneAngle * ComputeDeltaZones(Roulette.CurrentTrackDesc.Track, Result);

            // A negative FinishTime means there is none, so the ball gets null, but the wheel
            // receives the value as it is.
            Roulette.Ball.Play(StartTime, Roulette.CurrentTrackDesc, flightTime, FinishTime < 0f ? null : (float?)FinishTime);
            Roulette.Wheel.Play(StartTime, Roulette.CurrentTrackDesc, FinishTime);
        }

        public void Stop()
        {
            if (Roulette.Closing)
            {
                return;
            }

            // Confirmations of players still seated are cleared before the result is computed.
            ResetConfirmStatus();

            Roulette.Wheel.Stop(StopTime);
            Roulette.Ball.Stop(StopTime);

            Roulette.ComputeResult(Result);
            
            
            // The check runs only for a known result with a track, and it reads the ball's
            // position after both Stop calls.
            if (Result != CellType.Unknown && Roulette.CurrentTrackDesc != null && Roulette.CurrentTrackDesc.Track != null)
            {
                var ballPos = Roulette.Wheel.transform.InverseTransformPoint(Roulette.Ball.transform.position);
                // This flattens the ball position into the wheel's local XY plane, so only its
                // angle around the wheel axis counts.
                ballPos.z = 0f;

                var angle = Vector3.SignedAngle(Vector3.right, ballPos, Vector3.back); // -180 / 180

                // This maps -180..180 onto 0..360; for example, -90 becomes 270, which with a
                // ZoneAngle of 10 falls in zone 27.
                if (angle < 0f)
                {
                    angle = 360f + angle;
                }

                int currentZone = Mathf.FloorToInt(angle / Roulette.ZoneAngle);
                var types = Wheel.GetCells(Roulette.TableType);
                
                if (currentZone >= 0 && currentZone < types.Length)
                {
                    if (types[currentZone] != Result)
                    {
                        Print.LogError("Invalid win zone: Server result (" + Result + ") != Animation result (" + types[currentZone] + ")");
                        MetricsManager.LogMetric(MetricsEventType.INVALID_ROULETTE_RESULT,
                            new Dictionary<string, object>
                            {
                                {"server_result", Result.ToString()},
                                {"animation_result", types[currentZone].ToString()},
                                {"roulette_type", Roulette.TableType.ToString()},
                                {"ball_type", Roulette.TrackBallType.ToString()},
                                {"animation_id", Roulette.CurrentTrackDesc.Track.Index}
                            }
                        );
                    }
                }
                else
                {
                    Print.LogError("Invalid current win zone index: " + currentZone);
                }
            }
        }

        public void Update(float _Time)
        {
            Roulette.Wheel.Sample(_Time);
            Roulette.Ball.Sample(_Time);
        }

        private int ComputeDeltaZones(Track _Track, CellType _Result)
        {
            var types = Wheel.GetCells(Roulette.TableType);
            int delta = 0;

            for (int i = 0; i < types.Length; ++i)
            {
                if (types[i] == _Result)
                {
                    if (Roulette.TrackReverse)
                    {
                        // Reversed tracks count zones from the other end; with 37 cells, the
                        // result at index 5 and WinZone 10, this gives 37 - 5 - 1 - 10 = 21.
                        delta = types.Length - i - 1 - (_Track != null ? _Track.WinZone : 0);
                    }
                    else
                    {
                        // Forward example: index 5 minus WinZone 10 gives -5, which the loop below
                        // wraps to 32 with 37 cells. No match leaves 0, and if the result appears
                        // twice, the last index wins.
                        delta = i - (_Track != null ? _Track.WinZone : 0);
                    }   
                }
            }

            while (delta < 0)
            {
                delta += types.Length;
            }
            
            return delta;
        }

        /// <summary>
        /// Only players that are present and not leaving are reset, and null slots are skipped.
        /// </summary>
        private void ResetConfirmStatus()
        {
            foreach (var player in Roulette.Players)
            {
                if (player != null && !player.Leave)
                {
                    player.BetsConfirmed = false;
                }
            }
        }
    }
}
