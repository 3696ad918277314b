/*
 * Filename534Parser whose getPrefix returns the sverka prefix; the one-argument constructor parses
 * the given name at once.
 */
using MelveLin.transport;

namespace CourierPluginSverka.util
{
	public class SverkaFilenameParser : Filename534Parser
	{

        public SverkaFilenameParser()
        {
        }

        public SverkaFilenameParser(string filename)
        {
            parse(filename);
        }

        protected override string getPrefix()
        {
            return SverkaConsts.ATT_NAME_PREFIX;
        }

    }
}
