/*
 * Declares a skill extension configured through InitData and advanced through Update.
 */
namespace Ixvirex{
	public interface ISkillEx{
		void InitData( SkillExtension _skillEx , int _user , string _effect ,
			int _wpIndex , string _skillID , SkillType _skillType ,int _skItemID );
		void Update();
	}
}
