namespace IdleDefense
{
	/// <summary>
	/// The artifacts scene; the slice holds only its header.
	/// </summary>
	public class ArtifactScene : BigPopUpScene
	{
		public override void initialize()
		{
			base.initialize();
			mHeader.create(this, null, "ARTIFACTS");
			mHeader.addGoldHub().addGemHub();
		}
	}
}
