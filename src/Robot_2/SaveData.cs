using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using BelreRo;
using System.Xml.Serialization;
using System.IO;

namespace Robot_2
{
	public struct ProfileData
	{
		public int Attempts;
		public int PersonBest;

		public ProfileData(int at, int pb)
		{
			Attempts = at;
			PersonBest = pb;
		}
	}

	public class ProfileSavingLoading
	{
		StorageDevice Device;
		string filename;
		public ProfileData Data;
		Game1 Parent;

		public ProfileSavingLoading(Game1 theparent)
		{
			Parent = theparent;
		}

		void OnSave(IAsyncResult result)
		{
			try
			{
				StorageContainer container = Device.EndOpenContainer(result);
				Stream stream = container.CreateFile(filename);

				// Best time is truncated to int. An infinite best (no time yet) is stored negative, as
				// the x86 cast gave, so OnLoad restores infinity; .NET's cast would store int.MaxValue.
				Data = new ProfileData(Parent.Attempts, float.IsPositiveInfinity(Parent.PersonalBest) ? -1 : (int)Parent.PersonalBest);

				XmlSerializer ser = new XmlSerializer(typeof(ProfileData));
				ser.Serialize(stream, Data);

				stream.Close();

				container.Dispose();
			}
			catch
			{
			}
		}

		public void Save(StorageDevice device, string path)
		{
			Device = device;
			
			// Lower personal best unlocks more stages: at or under 44350 gives 2, 37400 gives 3,
			// 29850 gives 4; later checks overwrite earlier ones.
			if(Parent.PersonalBest <= 44350)
				Parent.Menu.NumberOfStagesAvaiblile = 2;

			if (Parent.PersonalBest <= 37400)
				Parent.Menu.NumberOfStagesAvaiblile = 3;

			if (Parent.PersonalBest <= 29850)
				Parent.Menu.NumberOfStagesAvaiblile = 4;

			try
			{
				filename = path;
				device.BeginOpenContainer("profile", new AsyncCallback(OnSave), null);
			}
			catch
			{
			}
		}

		void OnLoad(IAsyncResult result)
		{
			try
			{
				// Both are closed on the way out as well, when the profile cannot be read.
				using StorageContainer container = Device.EndOpenContainer(result);

				if (container.FileExists(filename))
				{
					using Stream stream = container.OpenFile(filename, FileMode.Open);
					XmlSerializer ser = new XmlSerializer(typeof(ProfileData));

					Data = (ProfileData)ser.Deserialize(stream);

					// Negative stored best means no time yet and restores infinity, which unlocks
					// nothing.
					if (Data.PersonBest < 0)
						 Parent.PersonalBest = float.PositiveInfinity;
					else
						Parent.PersonalBest = Data.PersonBest;

					Parent.Attempts = Data.Attempts;

					stream.Close();

					if(Parent.PersonalBest <= 44350)
						Parent.Menu.NumberOfStagesAvaiblile = 2;

					if (Parent.PersonalBest <= 37400)
						Parent.Menu.NumberOfStagesAvaiblile = 3;

					if (Parent.PersonalBest <= 29850)
						Parent.Menu.NumberOfStagesAvaiblile = 4;
				}

				container.Dispose();
				// Leaderboard saving is enabled whether loading succeeded, found no file, or
				// threw.
				Parent.LeaderBoard.AllowSavingLoading = true;
			}
			catch
			{
				Parent.LeaderBoard.AllowSavingLoading = true;
			}
			
		}

		public void Load(StorageDevice device, string path)
		{
			try
			{
				// Filename and device are stored before the asynchronous open so OnLoad can read
				// them.
				filename = path;
				Device = device;
				Device.BeginOpenContainer("profile", new AsyncCallback(OnLoad), null);
			}
			catch
			{
				// As when the load itself fails, the leaderboard may then save.
				Parent.LeaderBoard.AllowSavingLoading = true;
			}
		}
	}
}
