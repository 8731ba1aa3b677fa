function pier() { return true; }
