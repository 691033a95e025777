/*
 * Drives the slow-motion bonus. When the bonus event fires, it plays a clock sound, shows a tint
 * image and particles, and holds Time.timeScale near a configured slow value for a configured
 * number of unscaled seconds. Update runs the effect on each unpaused frame with unscaled delta
 * time, so the countdown runs at real speed while the game is slowed. When the countdown ends,
 * timeScale eases back toward 1, particles stop above 0.9 and the tint turns off above 0.99.
 * Restart and all-cubes-lost events cut the countdown, and game over also blocks new bonuses until
 * the object is enabled again.
 */
namespace Assets.Scripts.UI
{
    using Core;
    using Sound;
    using Tools;
    using UnityEngine;
    using UnityEngine.UI;

    public class BulletTimeButton : MonoBehaviour
    {
        /// <summary>
        /// Read in OnEnable for the bonus duration and the target time scale, so it must be
        /// assigned before the object is enabled.
        /// </summary>
        public GameSettingsData gameSettings;

        [SerializeField]
        private ParticleSystem[] bulletTimeParticles;

        /// <summary>
        /// Cached array length, shared by the particle loops in SlowMotionEffect and PlayParticles.
        /// </summary>
        private int particlesCount;

        [SerializeField]
        private Image bulletTimeEffect;

        [SerializeField]
        private Color normalColor;

        /// <summary>
        /// Maps the current time scale to a 0..1 blend between the tint color and normalColor. Its
        /// first key is moved to the slow value when settings load, so at full slow motion the
        /// blend takes the first key's value.
        /// </summary>
        [SerializeField]
        private AnimationCurve timeScaleToColor;

        /// <summary>
        /// Tint color as authored on the image, captured before SlowMotionEffect starts overwriting
        /// the image color.
        /// </summary>
        private Color effectColor;
        private bool visualTimeEffectActive;
        private float slowMotionDuration;
        /// <summary>
        /// Remaining slow-motion time in unscaled seconds; any positive value means the slowdown is
        /// being held.
        /// </summary>
        private float slowMotionDurationElapsed;
        private float slowMotionInProgressValue;
        private int clockSound;
        private bool gameover;

        private void Awake()
        {
            this.clockSound = SoundManager.ClipNameToId("Clock");
            this.particlesCount = this.bulletTimeParticles.Length;

            EventsManager.OnRestart += this.OnRestart;
            EventsManager.OnSlowMotionBonusCollected += this.OnSlowMotionBonusCollected;
            EventsManager.OnAllCubesLost += this.OnAllCubesLost;

            // The authored color is read before the image is hidden, so the tint can be blended
            // from it later.
            this.effectColor = this.bulletTimeEffect.color;
            this.bulletTimeEffect.enabled = false;
        }

        private void OnDestroy()
        {
            EventsManager.OnRestart -= this.OnRestart;
            EventsManager.OnSlowMotionBonusCollected -= this.OnSlowMotionBonusCollected;
            EventsManager.OnAllCubesLost -= this.OnAllCubesLost;
        }

        private void OnEnable()
        {
            // Clears the game-over block and reloads duration and slow value from settings every
            // time the object becomes enabled.
            this.gameover = false;
            this.OnGameSettingsLoaded();
        }

        private void OnAllCubesLost()
        {
            this.gameover = true;
            this.slowMotionDurationElapsed = 0;
            // Restores normal speed at once instead of easing. The tint and particles still shut
            // down on the next frame through SlowMotionEffect's thresholds.
            Time.timeScale = 1f;
        }

        private void OnRestart()
        {
            this.slowMotionDurationElapsed = 0;
        }

        private void OnGameSettingsLoaded()
        {
            this.slowMotionDuration = this.gameSettings.slowMotionBonusDuration;
            this.slowMotionInProgressValue = this.gameSettings.slowMotionValue;
            this.SetTimeScaleToColorFactor(this.slowMotionInProgressValue);
        }

        private void SetTimeScaleToColorFactor(float slowMotionValue)
        {
            Keyframe[] keyframes = this.timeScaleToColor.keys;
            // Moves the curve's first key to the slow value. For example, with a slow value of 0.3
            // the first key sits at time 0.3, lining the curve's start up with the target time
            // scale. The curve needs at least one key.
            keyframes[0].time = slowMotionValue;
            this.timeScaleToColor.keys = keyframes;
        }

        private void OnSlowMotionBonusCollected()
        {
            if (this.gameover)
            {
                return;
            }
            SoundManager.Play(this.clockSound);
            this.SetVisualTimeEffectActive(true);
            // Collecting again while active restarts the full duration rather than adding to what
            // remains.
            this.slowMotionDurationElapsed = this.slowMotionDuration;
        }

        private void Update()
        {
            if (GuiController.paused)
            {
                return;
            }
            // Unscaled delta keeps the duration and easing in real seconds regardless of the
            // slowed timeScale.
            this.SlowMotionEffect(Time.unscaledDeltaTime);
        }

        private void SlowMotionEffect(float deltaTime)
        {
            if (this.visualTimeEffectActive)
            {
                // The blend factor comes from the curve at the current time scale, so the tint
                // fades as speed returns.
                this.bulletTimeEffect.color = Color.Lerp(this.effectColor, this.normalColor, this.timeScaleToColor.Evaluate(Time.timeScale));
            }

            if (this.slowMotionDurationElapsed > 0)
            {
                // Eases toward the slow value with a factor of six times the frame time. At 60 fps
                // each frame closes about 10% of the gap (0.0167 × 6 ≈ 0.1).
                Time.timeScale = Mathf.Lerp(Time.timeScale, this.slowMotionInProgressValue, deltaTime * 6f);
                this.slowMotionDurationElapsed -= deltaTime;

                // Returning here keeps the recovery and shutdown steps below from running while
                // the slowdown is held.
                return;
            }

            if (Time.timeScale < 1f)
            {
                // Recovery uses the frame time alone, six times gentler than the slowdown, or
                // about 1.7% of the gap per frame at 60 fps. A lerp like this approaches 1 without
                // reaching it exactly, which is why the checks below use thresholds.
                Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, deltaTime);
            }

            if (Time.timeScale > 0.9f)
            {
                // Stop without Clear lets particles already emitted play out; the call repeats
                // every frame while timeScale stays above 0.9.
                for (int i = 0; i < this.particlesCount; ++i)
                {
                    this.bulletTimeParticles[i].Stop();
                }
            }

            if (Time.timeScale > 0.99f)
            {
                this.SetVisualTimeEffectActive(false);
            }
        }

        /// <summary>
        /// Playing starts every system. Stopping also clears live particles so they vanish at once,
        /// unlike the gradual Stop in SlowMotionEffect.
        /// </summary>
        private void PlayParticles(bool play)
        {
            if (play)
            {
                for (int i = 0; i < this.particlesCount; ++i)
                {
                    this.bulletTimeParticles[i].Play();
                }
            }
            else
            {
                for (int i = 0; i < this.particlesCount; ++i)
                {
                    this.bulletTimeParticles[i].Stop();
                    this.bulletTimeParticles[i].Clear();
                }
            }
        }

        private void SetVisualTimeEffectActive(bool active)
        {
            // Repeated calls with the same state do nothing, so particles are only restarted or
            // cleared on a real change.
            if (this.visualTimeEffectActive == active)
            {
                return;
            }

            this.visualTimeEffectActive = active;
            this.bulletTimeEffect.enabled = this.visualTimeEffectActive;
            this.PlayParticles(active);
        }
    }
}
