/*
 * Runs only on the owning client. Start finds the player's components and the HUD images under
 * BaseStack. Update moves each gauge by its rate times the frame time, then writes the three fill
 * amounts. Drink and AddHealth raise water and health, capped at 100, and the breathe and
 * under-water flags decide whether oxygen refills or follows its rate.
 */
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UI;

namespace SpaceCraft
{
    /// <summary>
    /// The local player's oxygen, water and health gauges (0 to 100), drained at the game's rates
    /// once the player can move, shown on the HUD. Oxygen refills while breathing (inside a livable
    /// place, out of water). A gauge at 0 kills the player.
    /// </summary>
    public class PlayerGaugesHandler : MonoBehaviour
    {
        public float oxygenRefillPerSecond = 20f;

        private const float MaxValue = 100;
        private float _oxygen = MaxValue;
        private float _water = MaxValue;
        private float _health = MaxValue;
        private bool _canBreathe;
        private bool _isUnderWater;

        private PlayerCanAct _playerCanAct;
        private PlayerStatus _playerStatus;
        private PlayerAudio _playerAudio;
        private Image _oxygenGauge, _waterGauge, _healthGauge;

        void Start()
        {
            // On other clients this copy turns itself off, so Update never runs there without HUD
            // references.
            if (!GetComponent<NetworkObject>().IsOwner)
            {
                enabled = false;
                return;
            }
            _playerCanAct = GetComponent<PlayerCanAct>();
            _playerStatus = GetComponent<PlayerStatus>();
            _playerAudio = GetComponent<PlayerAudio>();
            // This HUD path must exist in the scene; if any part is missing, these lookups throw.
            Transform gauges = GameObject.Find("BaseStack").transform.Find("UI/HUD/CanvasHudBase/Gauges");
            _oxygenGauge = gauges.Find("Oxygen").GetComponent<Image>();
            _waterGauge = gauges.Find("Water").GetComponent<Image>();
            _healthGauge = gauges.Find("Health").GetComponent<Image>();
        }

        void Update()
        {
            if (_playerCanAct.GetCanMoveAfterStart())
            {
                float deltaTime = Time.deltaTime;
                // Rates are added, so a gauge drains only with a negative rate. While breathing
                // and not under water, oxygen rises by oxygenRefillPerSecond and stops at 100: at
                // 20 per second, 50 reaches 100 in 2.5 s.
                _oxygen = _canBreathe && !_isUnderWater
                    ? Mathf.Min(MaxValue, _oxygen + oxygenRefillPerSecond * deltaTime)
                    : _oxygen + GaugesConsumptionHandler.GetOxygenConsumptionRate() * deltaTime;
                _water += GaugesConsumptionHandler.GetThirstConsumptionRate() * deltaTime;
                _health += GaugesConsumptionHandler.GetHealthConsumptionRate() * deltaTime;

                // Any one gauge reaching 0 ends the life; all three go back to 100 before the
                // respawn, so the next frame does not kill again.
                if (_oxygen <= 0 || _water <= 0 || _health <= 0)
                {
                    _oxygen = _water = _health = MaxValue;
                    _playerStatus.DieAndRespawn(true, DyingConsequencesHandler.Status.None);
                }
            }
            // Fills are written every frame, even before the player can move, so the HUD shows the
            // stored values from the start.
            _oxygenGauge.fillAmount = _oxygen / MaxValue;
            _waterGauge.fillAmount = _water / MaxValue;
            _healthGauge.fillAmount = _health / MaxValue;
        }

        public void Drink(int value)
        {
            _water = Mathf.Min(MaxValue, _water + value);
            _playerAudio.PlayConsumeWater();
        }

        public void AddHealth(float value)
        {
            _health = Mathf.Min(MaxValue, _health + value);
        }

        public void SetPlayerCanBreathe(bool canBreathe)
        {
            _canBreathe = canBreathe;
        }

        public void SetPlayerIsUnderWater(bool isUnderWater)
        {
            _isUnderWater = isUnderWater;
        }
    }
}
