using System;
using System.IO;
using Data;
using UnityEngine;
using Xunit;

namespace Game.Tests {
    /// <summary>A player's run of the game through the host, in a fresh save folder.</summary>
    public abstract class GameRun : IDisposable {
        protected readonly string m_Dir;

        protected GameRun() {
            m_Dir = Path.Combine(Path.GetTempPath(), "game-run-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", m_Dir);
            Engine.Reset();
        }

        public virtual void Dispose() {
            Engine.Reset();
            if (Directory.Exists(m_Dir)) {
                Directory.Delete(m_Dir, true);
            }
        }

        /// <summary>The save file of one key, as the game writes it.</summary>
        protected string Private(string key) {
            return Path.Combine(m_Dir, "GameSave", "Private", key);
        }

        protected static DataContainer Container { get { return UnityEngine.Object.FindObjectOfType<DataContainer>(); } }

        protected static bool Active(string path) {
            return Host.Session.Find(path).activeInHierarchy;
        }

        protected static double Stat(StatTrackingData.EStatType type) {
            return Container.statTrackingModel[type];
        }

        /// <summary>Writes a save file before the start, as an earlier session would have left it.</summary>
        protected void Seed(string key, string data) {
            Directory.CreateDirectory(Path.Combine(m_Dir, "GameSave", "Public"));
            Directory.CreateDirectory(Path.GetDirectoryName(Private(key)));
            File.WriteAllText(Private(key), "{\"m_Data\":{" + data + "},\"m_DataObjects\":{}}");
        }

        /// <summary>Taps the playfield a few times a second, as a player does, until done holds.</summary>
        protected static void TapUntil(Host.Session game, Func<bool> done) {
            for (int i = 0; i < 2000 && !done(); i++) {
                game.Execute("tap");
                game.Execute("wait 0.1");
            }
            Assert.True(done());
        }

        /// <summary>The host's start, past the privacy and permission popups, into the Main scene.</summary>
        protected static Host.Session PlayToMain() {
            Host.Session game = Host.Session.Start();
            game.Execute("click LoadingCanvas/PrivacyPolicyPopupView/continueButton");
            game.Execute("wait 1");
            game.Execute("click LoadingCanvas/AndroidPermissionGranter/initialPermissionView/okButton");
            game.Execute("wait 3");
            return game;
        }
    }
}
