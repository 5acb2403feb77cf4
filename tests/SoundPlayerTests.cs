/*
 * Exercises SoundPlayer built from a file or from a stream, covering duration, playback to the
 * end, pause, seek, volume, reversal and tempo. It also checks the events raised on each state
 * change, disposal of a supplied stream, and the exceptions for a missing or unreadable source.
 * Waits on events are capped at 10 seconds, so a player that never finishes fails instead of
 * hanging. The last test reads private static fields of SoundProgress by reflection to check its
 * repeating timer and its two players.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using BribeRa;
using Calderel.SoundHandler;
using Calderel.SoundHandler.Exceptions;
using Xunit;

namespace Calderel.Tests
{
    public class SoundPlayerTests
    {
        /// <summary>WAV de silencio, 8000 Hz, mono, 8 bits.</summary>
        static MemoryStream Wav(int segundos)
        {
            // Writes a 44-byte PCM header followed by segundos * 8000 zero bytes. At 8000 samples
            // per second, one channel and one byte per sample, both the byte rate and the data
            // size follow from that, so Wav(60) holds 480000 data bytes and lasts 60 seconds.
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            int datos = segundos * 8000;
            w.Write(Encoding.ASCII.GetBytes("RIFF")); w.Write(36 + datos); w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data")); w.Write(datos); w.Write(new byte[datos]);
            // Rewinds so the player starts reading at the RIFF header rather than at the end of
            // the written data.
            ms.Position = 0;
            return ms;
        }

        [Fact]
        public void DesdeFicheroSuenaHastaElFinYAvisa()
        {
            using (var sp = new SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sonidos", "PasarPagina.wav")))
            {
                var fin = new ManualResetEvent(false);
                sp.SoundFinished += (s, e) => fin.Set();
                Assert.Equal(0.1, sp.SoundDuration, 3);
                sp.PlaySound();
                Assert.True(fin.WaitOne(10000));
                Assert.Equal(SoundPlayer.SoundStates.Stopped, sp.SoundState);
            }
        }

        [Fact]
        public void DesdeFlujoSeReproducePausaYPara()
        {
            var eventos = new List<string>();
            using (var sp = new SoundPlayer(Wav(60)))
            {
                sp.SoundPlaying += (s, e) => eventos.Add("play");
                sp.SoundPaused += (s, e) => eventos.Add("pausa");
                sp.SoundStoped += (s, e) => eventos.Add("stop");
                Assert.Equal(60, sp.SoundDuration, 3);

                // Al doble de velocidad, 300 ms de reproducción avanzan al menos 0,6 s.
                sp.SoundTempo = 100;
                sp.PlaySound();
                Thread.Sleep(300);
                Assert.Equal(SoundPlayer.SoundStates.Playing, sp.SoundState);
                sp.Pause();
                Assert.Equal(SoundPlayer.SoundStates.Paused, sp.SoundState);
                double pausada = sp.SoundPosition;
                // The lower bound sits a little under 0.6 s to leave room for timing jitter; the
                // upper one only rules out having reached the end.
                Assert.InRange(pausada, 0.55, 59);
                Thread.Sleep(100);
                // The position must not advance while paused.
                Assert.Equal(pausada, sp.SoundPosition);

                sp.SoundPosition = 30;
                Assert.Equal(30, sp.SoundPosition, 2);
                sp.Volume = 50;
                Assert.Equal(50, sp.Volume);
                sp.Reverse();
                Assert.True(sp.SoundIsReversed);
                sp.Reverse();
                Assert.False(sp.SoundIsReversed);

                sp.PlaySound();
                // Seeking to the very end stops playback and raises SoundStoped. The event list
                // also shows that volume, reversal and the seek to 30 raised none of the recorded
                // events.
                sp.SoundPosition = 60;
                Assert.Equal(SoundPlayer.SoundStates.Stopped, sp.SoundState);
                Assert.Equal(new[] { "play", "pausa", "play", "stop" }, eventos);
            }
        }

        [Fact]
        public void DesdeFlujoTerminadoAlLiberarCierraElFlujo()
        {
            MemoryStream ms = Wav(1);
            var sp = new SoundPlayer(ms);
            var fin = new ManualResetEvent(false);
            sp.SoundFinished += (s, e) => fin.Set();
            sp.PlaySound();
            Assert.True(fin.WaitOne(10000));
            // Disposing the player is expected to close the stream it was given, and a closed
            // MemoryStream reports CanRead false.
            sp.Dispose();
            Assert.False(ms.CanRead);
        }

        [Fact]
        public void OrigenAusenteOIlegibleLanza()
        {
            Assert.Throws<FileNotFoundException>(() => new SoundPlayer(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "no-existe.wav")));
            Assert.Throws<StreamException>(() => new SoundPlayer(new MemoryStream(Encoding.ASCII.GetBytes("esto no es un sonido"))));
        }

        static object Campo(string nombre)
        {
            // Fields are looked up by name string, so renaming _tmr, _spProgreso or _spFinal in
            // SoundProgress makes GetField return null and the test fail at run time.
            return typeof(SoundProgress).GetField(nombre, BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        }

        [Fact]
        public void SoundProgressRepiteElProgresoHastaStopYTerminaConElFinal()
        {
            var repetido = new ManualResetEvent(false);
            bool final = false;
            SoundProgress.Start();
            // Un segundo Start antes de Stop no deja atrás un temporizador que siga sonando.
            var primero = (System.Timers.Timer)Campo("_tmr");
            SoundProgress.Start();
            ((SoundPlayer)Campo("_spProgreso")).SoundPlaying += (s, e) => repetido.Set();
            Assert.True(repetido.WaitOne(10000));
            ((SoundPlayer)Campo("_spFinal")).SoundPlaying += (s, e) => final = true;
            SoundProgress.Stop();
            // Checked as soon as Stop returns, so the final sound must start playing before Stop
            // ends.
            Assert.True(final);
            Assert.False(((System.Timers.Timer)Campo("_tmr")).Enabled);
            // The timer saved from the first Start must be disabled as well, not only the current
            // one.
            Assert.False(primero.Enabled);
        }
    }
}
