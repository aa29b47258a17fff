/*
 * Loads and plays the game's audio from numbered files. Ids 0 to 18 are songs played through the
 * media player, and ids 19 to 33 are sound effects. init must run first to fill both static
 * arrays; play then routes an id to the right array. setVolume and stopAll act on the media player
 * only.
 */
using System;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Media;

namespace Library
{
    public sealed class Music
    {

        public static Song[] music;
        static SoundEffect[] sound;
        static int[] soundID;

        /// <summary>
        /// Returns id on success. If the file under Assets/sound cannot be opened or decoded, it
        /// logs the file name, returns -1 and leaves that slot null.
        /// </summary>
        private static int getSoundPoolSource(int id, System.String name)
        {
            try
            {
                sound[id] = SoundEffect.FromStream(Rms.getResourceAsStream("/sound/" + name));
                return id;
            }
            catch (System.Exception e)
            {
                SupportClass.WriteLine("tieng dong loi: " + name);
                SupportClass.WriteStackTrace(e);
            }
            return -1;
        }

        private static Song getMediaSoundFile(System.String name)
        {
            Song sou = null;
            try
            {
                sou = Song.FromUri(name, new Uri("Assets/music/" + name, UriKind.Relative));
            }
            catch (System.Exception e)
            {
                SupportClass.WriteLine("am thanh loi: " + name);
                SupportClass.WriteStackTrace(e);
            }
            return sou; 
        }
        
        public static void releaseAll()
        {
            for (int i = 0; i < music.Length; i++)
            {
                if (music[i] != null)
                {
                    music[i] = null;
                }
            }
        }
        
        /// <summary>
        /// For example, k 21 is not below 19, so it plays sound[2], which was loaded from 21.wav. f
        /// is a percentage, so f 50 becomes volume 0.5. Starting a song stops the current one
        /// first.
        /// </summary>
        public static void play(int k, float f)
		{
			if (!isSound || k == - 1)
			{
				return ;
			}
			if (music != null && k < 19 && music[k] != null)
			{
                Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
                Microsoft.Xna.Framework.Media.MediaPlayer.Volume = f / 100f;
                Microsoft.Xna.Framework.Media.MediaPlayer.Play(music[k]);
			}
			else
			{
				if (sound != null && k >= 19 && sound[k - 19] != null)
				{
                    sound[k - 19].Play(f / 100f, 0f, 0f);
				}
			}
        }


        public static void setVolume(int volume)
        {
            MediaPlayer.Volume = volume / 100f;
        }
		
        public static void init()
        {
            music = new Song[19];
            sound = new SoundEffect[15];
            soundID = new int[15];
            for (int i = 0; i < music.Length; i++)
            {
                music[i] = getMediaSoundFile(i + ".mp3");
            }
            for (int i = 0; i < sound.Length; i++)
            {
                soundID[i] = getSoundPoolSource(i, (i + 19) + ".wav");
            }
        }
		public static void  stopAll()
		{
            Microsoft.Xna.Framework.Media.MediaPlayer.Stop();
		}
		public static bool isSound = true;
    }
}
