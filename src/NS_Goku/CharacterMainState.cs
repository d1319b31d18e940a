using EntityStates;

namespace NS_Goku
{
    //Unique redeclaration of the main class we use to declear ablitities and stuff in
    //This class will need to be inherited and used for every character
    public class CharacterMainState : GenericCharacterMain
    {
        public CharacterMainState()
        { }

        public override void OnEnter()
        {
            base.OnEnter();

            // Only the authority instance initializes the NetworkHandler; other copies stop after
            // the base setup. GetComponent returns null when none is attached, so Init would
            // throw.
            if (!isAuthority)
            {
                return;
            }

            //Load Things on Authority
            //Waits for CharacterBody to be set for the InputBankTest()

            GetComponent<NetworkHandler>().Init();
        }

        public override void Update()
        {
            base.Update();
        }

        public override void OnExit()
        {
            base.OnExit();
        }


    }
}
