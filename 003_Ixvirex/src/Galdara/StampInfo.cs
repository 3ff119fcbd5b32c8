/*
 * Plain value pairs that stamp an RPC with a rid and a sequence number. GSRPCInfo wraps one
 * GSCommandSeq and forwards Rid and Seq to it.
 */
namespace Galdara
{
    public struct GSCommandSeq
    {
        public int Rid;
        public int Seq;
        public GSCommandSeq(int rid, int seq)
        {
            Rid = rid;
            Seq = seq;
        }
        public override string ToString()
        {
            return "GSCommandSeq(" + Rid + ", " + Seq + ")";
        }
    }

    public struct GSRPCInfo
    {
        public GSCommandSeq CommandSeq;

        public GSRPCInfo(GSCommandSeq cmdSeq)
        {
            CommandSeq = cmdSeq;
        }
        public GSRPCInfo(int rid, int seq)
        {
            CommandSeq = new GSCommandSeq(rid, seq);
        }

        public override string ToString()
        {
            return "GSRPCInfo(" + CommandSeq.Rid + ", " + CommandSeq.Seq + ")";
        }

        /// <summary>
        /// GSRPCInfo is a struct, so setting Rid or Seq changes only this copy; other copies keep
        /// the old values.
        /// </summary>
        public int Rid {
            get
            {
                return CommandSeq.Rid;
            }
            set
            {
                CommandSeq.Rid = value;
            }
        }

        public int Seq {
            get
            {
                return CommandSeq.Seq;
            }
            set
            {
                CommandSeq.Seq = value;
            }
        }
    }
}
