/*
 * Names three audio file formats, mp3, ogg and wav, numbered from zero.
 */
namespace MonoProtoFramework.Audio
{
	public enum AudioFileType
	{
		mp3,
		ogg,
		wav
	}
}
